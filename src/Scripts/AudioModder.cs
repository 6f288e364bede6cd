/*
 * Downloads MPEG audio from url in a coroutine when the object starts. It then names the clip
 * after the url and plays it through modAudioSource; a connection error is only logged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AudioModder : MonoBehaviour
{

    public AudioSource modAudioSource;
    public string url;
    void Start()
    {
        StartCoroutine(GetAudioClip());
    }

    IEnumerator GetAudioClip()
    {
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.Log(www.error);
            }
            else
            {
                AudioClip myClip = DownloadHandlerAudioClip.GetContent(www);
                myClip.name = url;
                modAudioSource.clip = myClip;
                modAudioSource.Play();

            }
        }
    }
}
