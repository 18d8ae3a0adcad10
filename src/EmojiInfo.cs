/*
 * Passes emojiId to callback on each click once Init adds the listener; every Init call adds
 * another.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EmojiInfo : MonoBehaviour
{
    public int emojiId;    
    public Action<int> callback;

    public void Init()
    {
        GetComponent<Button>().onClick.AddListener(() => {
            callback.Invoke(emojiId);
        });
    }
}
