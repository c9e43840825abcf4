using UnityEngine;

/// <summary>
/// Base of components meant to exist once; it adds nothing the program reads.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
}
