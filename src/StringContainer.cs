/*
 * An asset holding a list of phrases; GetRandomPhrase returns any of them with equal chance.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable] [CreateAssetMenu(fileName = "phrases", menuName = "Phrases", order = 0)]
public class StringContainer : ScriptableObject
{
    public List<string> phrases;

    public string GetRandomPhrase()
    {
        return phrases[Random.Range(0, phrases.Count)];
    }
}
