using System;

/// <summary>
/// チュートリアルの手順. Keyed "questId_step". order names a TutorialOrder and order_param gives
/// its parameters ("key:value,key:value"); message is the text shown, serial chains to the next
/// step and training_skip marks steps that training mode skips.
/// </summary>
[Serializable]
public class TutorialSetting : ISetting
{
	public string order;
	public string order_param;
	public string message;
	public string serial;
	public string training_skip;
}
