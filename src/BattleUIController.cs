/// <summary>
/// バトルUIの表示制御で使う値.
/// </summary>
public static class BattleUIController
{
	/// <summary>
	/// UI priorities for BattleUIManager.Hide and Show_Target during a staged scene (a base falling,
	/// a large zoid appearing): Hide(20) hides every UI below priority 20, Show_Target(10) shows the
	/// UI of priority 10 again.
	/// </summary>
	public static class HideOption
	{
		public const int HIDE_TARGET_INFO = 20;
		public const int SHOW_TARGET_INFO = 10;
	}
}
