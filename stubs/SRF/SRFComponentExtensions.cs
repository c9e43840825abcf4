// Stand-in for the SRF utility library (SRDebugger's framework): the one extension src/ uses.
using UnityEngine;

namespace SRF
{
	public static class SRFComponentExtensions
	{
		/// <summary>
		/// The child of the component's transform at the path, or null.
		/// </summary>
		public static Transform Find(this Component component, string path)
		{
			return component.transform.Find(path);
		}
	}
}
