/*
 * Colours a row of connection images by specialist type, one image per list entry in order, and
 * hides images past the end of the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GeneicSequenceConnection : MonoBehaviour
{
    /// <summary>
    /// Per-type tally built by the sequence canvas: chance sums the potency of that type's genomes
    /// and count says how many there are.
    /// </summary>
    public struct SequenceConnectionInfo
    {
        public CrewSpecialistType type;
        public int count;
        public float chance;
    }

    public List<Image> connections;

    public void SetGenomeTypes(List<CrewSpecialistType> genomeTypes)
    {
        for (int i = 0; i < connections.Count; i++)
        {
            if (i < genomeTypes.Count)
            {
                connections[i].color = UIStyle.Instance.GetCrewSpecialistColour(genomeTypes[i]);
                connections[i].gameObject.SetActive(true);
            }
            else
            {
                connections[i].gameObject.SetActive(false);
            }
        }
    }
}
