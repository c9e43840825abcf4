/// <summary>
/// Base for character events, carrying the CharacterCore that raised each one as Sender.
/// </summary>
public abstract class CharacterEvent
{
    private CharacterCore _Sender = null;
    public CharacterCore Sender { 
        get { return _Sender; }
        set { _Sender = value; }
    }
}
