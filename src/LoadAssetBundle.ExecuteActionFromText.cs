using System;

public partial class LoadAssetBundle {
	/// <summary>
	/// A package never arrives as text: package paths are not in LoaderSetting.InAssetBundle, so
	/// the text branch of Get does not reach here.
	/// </summary>
	protected override void ExecuteAction<T> (Action<T> callback, string str) {
		throw new NotSupportedException ("a package is not read from text");
	}
}
