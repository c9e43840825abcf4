/*
 * Pairs an id with a show flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class VSequenceLog{
    public long id {get;set;}
    public bool show {get;set;}
}
