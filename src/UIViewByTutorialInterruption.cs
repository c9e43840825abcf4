/// <summary>
/// The button that lets a training battle be left while a tutorial step waits for the player.
/// The tutorial shows it for such steps and hides it when the step is cleared; it starts hidden.
/// </summary>
public class UIViewByTutorialInterruption : UIViewBase
{
  public override void Initilaze()
  {
    SetActive(false);
  }

  void Awake()
  {
    if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance()) return;

    UIObject = gameObject;
    SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
  }
}
