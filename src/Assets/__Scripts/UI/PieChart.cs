/*
 * Shows percentage values as stacked radial fills, where each image's fillAmount is the running
 * total of the values up to it, divided by 100.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PieChart : MonoBehaviour
{
    public Image[] pieChartImages;
    public float[] valuesToShow;

    public void SetValues(float[] valuesToSet)
    {
        ResetPieChart();

        float totalFill = 0f;
        for (int i = 0; i < valuesToSet.Length; i++)
        {
            // For example, values 30 and 50 give fills of 0.3 and 0.8.
            totalFill += valuesToSet[i] / 100f;
            pieChartImages[i].fillAmount = totalFill;
        }
    }

    private void ResetPieChart()
    {
        for (int i=0;i<pieChartImages.Length;i++)
        {
            pieChartImages[i].fillAmount = 0f;

        }
    }
}
