/*
 * Pairs a Hashtable of values with a raw byte array.
 */
using System.Collections;
using UnityEngine;


public class Message
{
    public Hashtable hashtable;
    public byte[] data;
}
