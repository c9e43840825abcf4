/*
 * Serializable dialog defaults: large messages get 4 lines and border 20.
 */
using System;

[System.Serializable]
public class Dialogsetting {
    public int largemessage_lines = 4;
    public int largemessage_border = 20;
}
