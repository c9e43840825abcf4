/*
 * Serializable flags; frame rate and memory info default on, others off.
 */
using UnityEngine;

[System.Serializable]
public class IMainframeUpdateTaskSetting : System.Object {

    public bool FrameRate = true;

    public bool MemoryInfo = true;

    public bool DiskInfo;

    public bool LoadingMessage;
}
