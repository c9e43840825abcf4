using UnityEngine;

/// <summary>
/// Keeps on an object the element it was made from.
/// </summary>
public class UriElementHolder : MonoBehaviour
{
	public UriElement element;
}
