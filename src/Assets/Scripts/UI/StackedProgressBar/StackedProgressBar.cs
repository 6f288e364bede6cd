/*
 * Draws several values as one stacked horizontal bar on a 0–100 scale, with a slider and a frame
 * per value, a divider at each segment's end and optional info bars. SetupBars grows pooled
 * children through AddSlider and AddDivider, hides spare ones and gives each slider a cumulative
 * total, so overlapping sliders show consecutive segments. The parallel lists share one index per
 * segment, so entry i of sliders, frames, frameImages, dividers and info bars belongs to
 * values[i].
 */
using Assets.SimpleLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StackedProgressBar : MonoBehaviour
{
    /// <summary>
    /// One segment: its colour, its size on the 0–100 scale, an optional info-bar label and an
    /// optional localisation key for its tooltip.
    /// </summary>
    public struct StackedProgressBarValue
    {
        public Color colour;
        public float value;
        public string label;
        public string tooltip;

    }

    /// <summary>
    /// Must not change once sliders exist, because info objects are created only while it is set
    /// but SetupBars indexes them with the same i as the sliders.
    /// </summary>
    public bool addInfoBars = false;
    public GameObject sliderPrefab;
    public GameObject infoPrefab;
    public GameObject framePrefab;
    public GameObject dividerPrefab;
    public RectTransform handleRect;
    public RectTransform sliderParent;
    public RectTransform infoParent;
    public RectTransform frameParent;
    public RectTransform dividerParent;
    public Text totalText;
    public bool isPercentage;

    private List<GameObject> sliderGameObjects = new List<GameObject>();
    private List<GameObject> infoGameObjects = new List<GameObject>();
    private List<GameObject> frameGameObjects = new List<GameObject>();
    private List<GameObject> dividerGameObjects = new List<GameObject>();

    private List<StackedBarSlider> sliders = new List<StackedBarSlider>();
    private List<Slider> frames = new List<Slider>();
    private List<StackedBarInfo> infoBars = new List<StackedBarInfo>();
    private List<Image> frameImages = new List<Image>();

    private List<RectTransform> dividers = new List<RectTransform>();

    public void SetupBars(List<StackedProgressBarValue> values)
    {
        // loops covers the larger of the new value count and the pooled slider count, so sliders
        // left over from a longer earlier call are visited and hidden.
        int loops = values.Count;
        if (sliderGameObjects.Count > loops)
            loops = sliderGameObjects.Count;
        float total = 0;

        // With no values, the pooled objects are hidden and the total shows zero, and nothing is
        // rebuilt.
        if(values.Count == 0)
        {
            foreach(var gameObj in sliderGameObjects)
            {
                gameObj.SetActive(false);
            }
            foreach (var gameObj in frameGameObjects)
            {
                gameObj.SetActive(false);
            }
            foreach(var gameObj in dividerGameObjects)
            {
                gameObj.SetActive(false);
            }
            totalText.text = isPercentage ? "0%" : "0";
            return;
        }

        try
        {
            //create all the children
            for (int i = sliderGameObjects.Count; i < loops; i++)
            {
                AddSlider();
            }


            for (int i = dividers.Count; i < values.Count; i++)
            {
                AddDivider();
            }


            // Running total example: values 30, 20, 10 give slider 2 the value 10, slider 1 the
            // value 30 and slider 0 the value 60. Later children draw over earlier ones, so the
            // visible segments are 0–10, 10–30 and 30–60. lastValue holds the previous total,
            // which is each segment's start.
            float lastValue = 0;

            //iterate backwards to match unity's sprite order.
            for (int i = loops - 1; i >= 0; i--)
            {
                // Pooled objects at or beyond the current value count are hidden.
                sliderGameObjects[i].SetActive(i < values.Count);
                frameGameObjects[i].SetActive(i < values.Count);
                dividerGameObjects[i].SetActive(i < values.Count);
                if (addInfoBars)
                    infoGameObjects[i].SetActive(i < values.Count);

                if (i < values.Count)
                {
                    total += values[i].value;
                    sliders[i].slider.value = total;
                    frames[i].value = total;
                    sliders[i].SetColor(values[i].colour);
                    if (String.IsNullOrEmpty(values[i].tooltip))
                    {
                        sliders[i].SetTooltip(String.Empty);
                    }
                    else
                    {
                        // Segment size rounded to one decimal: 12.345 becomes RoundToInt(123.45) =
                        // 123, then 12.3, and is passed as the argument of the localised tooltip.
                        float tooltipValue = Mathf.RoundToInt((total - lastValue) * 10.0f ) / 10.0f;
                        sliders[i].SetTooltip(LocalizationManager.Localize(values[i].tooltip,tooltipValue));
                    }
                    frameImages[i].color = values[i].colour;

                    if (addInfoBars)
                    {
                        // Once the running total has reached 100, the later segments lie past the
                        // bar's end, so their info bars are hidden; otherwise the segment's end is
                        // clamped to 100.
                        if (lastValue < 100)
                        {
                            infoBars[i].SetValueAndColour(lastValue, Mathf.Min(total, 100), values[i].colour);
                            // Setting the label after SetValueAndColour replaces its percentage
                            // text.
                            if (!String.IsNullOrEmpty(values[i].label))
                                infoBars[i].SetLabel(values[i].label);
                        }
                        else
                        {
                            infoGameObjects[i].SetActive(false);
                        }
                    }



                    lastValue = total;
                    // A divider at or past the bar's end is hidden. Otherwise it is placed at the
                    // right edge of this slider's fill, read from the fill anchors that the value
                    // assignment above updated.
                    if (total >= 100)
                    {
                        dividerGameObjects[i].SetActive(false);
                    }
                    else
                    {
                        float x = sliders[i].slider.fillRect.anchorMax.x;
                        dividers[i].anchorMin = new Vector2(x, 0);
                        dividers[i].anchorMax = new Vector2(x, 1);
                        dividers[i].anchoredPosition = Vector2.zero;
                    }

                    
                }
            }

            // The shown total is clamped to 0–100 and then truncated, so 99.7 shows as 99.
            int totalInt = (int)Mathf.Clamp(total, 0, 100);
            this.totalText.text = this.isPercentage ? $"{totalInt}%" : $"{totalInt}";
        }
        catch(Exception ex)
        {
            // Any failure is logged and not rethrown, and children already updated in this call
            // keep their new state.
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Adds a slider and its frame as a pair, both sharing the bar's handleRect, plus an info bar
    /// only when addInfoBars is set. The frame's fill image is stored so SetupBars can tint it.
    /// </summary>
    public void AddSlider()
    {
        GameObject newSlider = GameObject.Instantiate(this.sliderPrefab, this.sliderParent);
        GameObject newFrame = GameObject.Instantiate(this.framePrefab, this.frameParent);
        StackedBarSlider sliderInfo = newSlider.GetComponent<StackedBarSlider>();
        Slider newBar = newFrame.GetComponent<Slider>();

        sliderGameObjects.Add(newSlider);
        frameGameObjects.Add(newFrame);

        sliders.Add(sliderInfo);
        frames.Add(newBar);

        sliderInfo.slider.handleRect = this.handleRect;
        newBar.handleRect = this.handleRect;

        Image img = newBar.fillRect.GetComponent<Image>();
        frameImages.Add(img);
        if (addInfoBars)
        {
            GameObject newInfo = GameObject.Instantiate(this.infoPrefab, this.infoParent);
            StackedBarInfo infoBar = newInfo.GetComponent<StackedBarInfo>();

            infoGameObjects.Add(newInfo);

            infoBars.Add(infoBar);
        }
    }

    public void AddDivider()
    {
        // Dividers are created here but positioned by anchors in SetupBars.
        GameObject newDivider= GameObject.Instantiate(this.dividerPrefab, this.dividerParent);
        RectTransform dividerTransform = newDivider.GetComponent<RectTransform>();
        dividerGameObjects.Add(newDivider);
        dividers.Add(dividerTransform);
    }

}
