/*
 * Stores settings as a binary-serialized file under the persistent data path and hands them to the
 * settings component at startup. Start writes and loads defaults when the file is missing, and
 * also when reading an existing file fails. The save button serializes the component's current
 * data to the same path. Start must run first, because it sets the path and the saveable reference
 * that the other methods use.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

public class SettingsSaveController: MonoBehaviour
{
    public SettingsManager settingsManager;
    public ISaveable settingsISaveable;
    private string saveSettingsPath;

    public void Start()
    {
        saveSettingsPath = Application.persistentDataPath + @"/settings.gd";

        settingsISaveable = settingsManager.GetComponent<ISaveable>();


        //Load save settings
        if (!File.Exists(saveSettingsPath))
        {
            object settingData = SaveSettings(true);
            settingsISaveable.LoadData(settingData);
        }
        else
        {
            object loadSettingData = GetLoadData();

            if (loadSettingData == null)
            {
                Debug.LogError("Couldn't load saved settings config, creating default config");
                loadSettingData = SaveSettings(true);
                settingsISaveable.LoadData(loadSettingData);
                return;
            }
            settingsISaveable.LoadData(loadSettingData);
        }
    }

    public void OnClickSaveSettings()
    {
        SaveSettings(false);
        StartCoroutine(ShowSavedText());
        
    }

    IEnumerator ShowSavedText()
    {

        yield return new WaitForSecondsRealtime(3f);
    }

    public object SaveSettings(bool firstSave)
    {
        // When firstSave is true, defaults come from the manager instead of the component's
        // current state, so Start can rebuild a file with no prior data.
        object saveData = firstSave? settingsManager.CreateSaveData() : settingsISaveable.SaveData();
        BinaryFormatter bf = new BinaryFormatter();
        FileStream fileStream = File.Create(saveSettingsPath);
        bf.Serialize(fileStream, saveData);
        fileStream.Close();
        return saveData;
    }

    public object GetLoadData()
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new SaveSerializationBinder();
        FileStream fileStream = File.Open(saveSettingsPath, FileMode.Open);
        try
        {
            // Any exception here, such as from a corrupt file, returns null, and Start then
            // rewrites defaults.
            object saveData = bf.Deserialize(fileStream);
            fileStream.Close();
            return saveData;

        }
        catch (Exception e)
        {
            Debug.LogError(e);
            fileStream.Close();
            return null;
        }


    }
}
