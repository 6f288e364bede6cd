/*
 * Asset that maps each clone bonus type to its display settings. The serialized list is copied
 * into a dictionary on the first lookup, and GetSetting returns the matching entry, or a grey
 * default when the type has no entry. The _isInitialised flag limits the build to one pass, so
 * edits to the list after the first lookup are not seen.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu( fileName = "Clone Bonus Settings", menuName = "Genetics/Clone Bonus Settings")]
public class CloneBonusSettings : ScriptableObject
{
    public enum BonusType
    {
        None,
        Success,
        Lifespan,
        CloneTime,
        Slots,
        Explorer,
        Genius 
    }
    
    [SerializeField]
    private List<BonusSettings> bonusSettings;

    private readonly Dictionary<BonusType, BonusSettings> bonusSettingLookup = new Dictionary<BonusType, BonusSettings>();

    private bool _isInitialised;
    
    private void OnAwake()
    {
        Init();
    }

    private void Init()
    {
        if (_isInitialised)
        {
            return;
        }
        
        foreach (BonusSettings setting in bonusSettings)
        {
            // When two entries share a type, the first one in the list wins and later duplicates
            // are skipped.
            if (bonusSettingLookup.ContainsKey(setting.Type) == false)
            {
                bonusSettingLookup.Add(setting.Type, setting);
            }
        }

        _isInitialised = true;
    }
    
    public BonusSettings GetSetting(BonusType type)
    {
        if (!_isInitialised)
        {
            Init();
        }

        if (bonusSettingLookup.ContainsKey(type))
        {
            return bonusSettingLookup[type];
        }
        
        return BonusSettings.Default;
    }
    
    [System.Serializable]
    public struct BonusSettings
    {
        public BonusType Type;
        public Color Colour;
        public Sprite Icon;
        public int IconSize;
        public string TextFormat;
        public string Tooltip;


        /// <summary>
        /// Fallback for unmapped types: grey at 200/255 per channel, a 28-pixel icon, no sprite or
        /// tooltip, and the format {0}%, so a value of 15 reads 15%.
        /// </summary>
        public static BonusSettings Default => new BonusSettings
        {
            Type = BonusType.None,
            Colour = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
            IconSize = 28,
            TextFormat = "{0}%"
        };
    }
}
