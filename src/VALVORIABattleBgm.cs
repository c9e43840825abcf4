/// <summary>
/// Plays the quest start deck's character BGM when one is found, otherwise the element's
/// BattleReqBgm, and then runs the base post action.
/// </summary>
public class VALVORIABattleBgm : VALVORIADefault {

	public override void PostAction(){
		CharacterSound cs = LoadJsons_CharacterSound.GetCharacterSoundFromStartQuest();
		if (cs != null)
		{
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM(cs.bgm, true);
		}
		else
		{
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM(element.BattleReqBgm, true);
		}

		base.PostAction ();
	}
}
