/*
 * Base class for the steps of a scripted sequence. Each step wraps a UriElement whose seq string
 * is parsed into act, and the constructor records the start time and starts the subclass's View
 * coroutine on the owner. factoryOfSequence maps the parsed act to a concrete step class. Static
 * helpers read and write GameObjects in the characters dictionary of the current VSequence, keyed
 * by category name. Callers then poll isFinish, may set touched, and call close, each defined by
 * the subclass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ISequenceHundle
{
    /// <summary>
    /// MonoBehaviour that runs this step's View coroutine; subclasses may also cast it to reach
    /// their host.
    /// </summary>
    public MonoBehaviour owner { get; set; }
    public UriElement element;
    /// <summary>
    /// Time.time at construction.
    /// </summary>
    public float starttime;
    /// <summary>
    /// Set from outside; SequenceHundleText reads it both to reveal the whole message and to end
    /// the step.
    /// </summary>
    public bool touched;
    public UILabel next;
    public enum act {
        exit,
        initial,
        close,
        wait,
        action,
        attach,
        fadein,
        fadeout,
        text,
        none,
        shake,
        active,
        rest,
        flash,
        eyecatch,
        math,
        window,
    }

    public enum chara_categ {
        playername,
        message,
        skip,
        chara,
        logbutton,
        logwindow,
        nexticon,
        eyecatch,
    }
    public abstract ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria );

    /// <summary>
    /// Re-parses element.seq on every read rather than caching it.
    /// </summary>
    public ISequenceHundle.act seq { get { return getSeq( element ); } }

    /// <summary>
    /// View starts inside this base constructor, so it runs after derived field initializers but
    /// before any derived constructor body.
    /// </summary>
    public ISequenceHundle( MonoBehaviour from, UriElement item ) {
        owner = from;
        element = item;
        starttime = Time.time;
        // StartCoroutine runs View at once up to its first yield, so steps whose View only does
        // yield break are done by the time construction returns.
        owner.StartCoroutine( View ( ) );
    }

    public abstract void close();

    public abstract bool isFinish();

    public abstract IEnumerator View();

    /// <summary>
    /// fadein and fadeout share SequenceHundleFade, and active and rest share SequenceHundleActive;
    /// each subclass branches on seq again. Any other act, such as none, falls through to
    /// SequenceHundleDefault.
    /// </summary>
    public static ISequenceHundle factoryOfSequence( MonoBehaviour from, UriElement item ) {
        switch( getSeq( item ) ) {
        case act.action:
            return new SequenceHundleAction( from, item );
        case act.shake:
            return new SequenceHundleShake( from, item );
        case act.attach:
            return new SequenceHundleAttach( from, item );
        case act.exit:
            return new SequenceHundleExit( from, item );
        case act.fadein:
            return new SequenceHundleFade( from, item );
        case act.fadeout:
            return new SequenceHundleFade( from, item );
        case act.initial:
            return new SequenceHundleSetupInitialize( from, item );
        case act.close:
            return new SequenceHundleSetupClose( from, item );
        case act.text:
            return new SequenceHundleText( from, item );
        case act.wait:
            return new SequenceHundleWait( from, item );
        case act.active:
            return new SequenceHundleActive( from, item );
        case act.rest:
            return new SequenceHundleActive( from, item );
        case act.flash:
            return new SequenceHundleFlash( from, item );
        case act.eyecatch:
            return new SequenceHundleEyecatch( from, item );
        case act.math:
            return new SequenceHundleMath( from, item );
        case act.window:
            return new SequenceHundleWindow( from, item );
        }
        return new SequenceHundleDefault( from, item );
    }

    public static act getSeq( UriElement item ) {
        return MyRefretion.parseEnum<act>( item.seq );
    }

    /// <summary>
    /// text resolves to the single message object, and action, shake, active, rest and flash
    /// resolve to the per-name "chara@name" entry. Every other act, fadein and fadeout included,
    /// returns null.
    /// </summary>
    public static GameObject getCharacter( UriElement item ) {
        GameObject retmessage = null;
        if( getSeq( item ) == ISequenceHundle.act.text ) {
            retmessage = _getCharacter( ISequenceHundle.chara_categ.message, item );
        }
        else if( getSeq( item ) == ISequenceHundle.act.fadein ) {
        }
        else if( getSeq( item ) == ISequenceHundle.act.fadeout ) {
        }
        else if( getSeq( item ) == ISequenceHundle.act.action ) {
            retmessage = _getCharacter( ISequenceHundle.chara_categ.chara, item );
        }
        else if( getSeq( item ) == ISequenceHundle.act.shake ) {
            retmessage = _getCharacter( ISequenceHundle.chara_categ.chara, item );
        }
        else if( getSeq( item ) == ISequenceHundle.act.active ) {
            retmessage = _getCharacter( ISequenceHundle.chara_categ.chara, item );
        }
        else if( getSeq( item ) == ISequenceHundle.act.rest ) {
            retmessage = _getCharacter( ISequenceHundle.chara_categ.chara, item );
        }
        else if( getSeq( item ) == ISequenceHundle.act.flash ) {
            retmessage = _getCharacter( ISequenceHundle.chara_categ.chara, item );
        }
        return retmessage;
    }

    public static GameObject getCharacter( ISequenceHundle.chara_categ type ) {
        return _getCharacter( type );
    }

    /// <summary>
    /// Returns null when there is no VSequence instance or the key is absent, because TryGetValue
    /// leaves go null.
    /// </summary>
    static GameObject _getCharacter( ISequenceHundle.chara_categ type, UriElement item = null ) {
        GameObject go = null;
        string key = _getCharacterKeyname( type, item == null ? null : item.name );
        if( LocationEntityBase<VSequence>.getInstance( ) != null ) {
            LocationEntityBase<VSequence>.getInstance( ).characters.TryGetValue( key, out go );
        }
        return go;
    }

    /// <summary>
    /// Only chara keys include the element name. For example chara with name "hero" gives
    /// "chara@hero", while message gives "message" whatever the name.
    /// </summary>
    private static string _getCharacterKeyname( chara_categ type, string name ) {
        switch( type ) {
        case chara_categ.chara:
            return string.Format( "{0}@{1}", type.ToString( ), name );
        }
        return type.ToString( );
    }

    /// <summary>
    /// item.name is read without a null check, so item must not be null. An existing entry under
    /// the same key is overwritten.
    /// </summary>
    public static void setCharaceter( ISequenceHundle.chara_categ categ, UriElement item, GameObject go ) {
        if( LocationEntityBase<VSequence>.getInstance( ) == null ) {
            return;
        }
        string key = _getCharacterKeyname( categ, item.name );
        LocationEntityBase<VSequence>.getInstance( ).characters[ key ] = go;
        switch( categ ) {
        case chara_categ.message:
            // Message and player-name labels start empty, so no leftover text shows before the
            // first text step writes them.
            go.GetComponentInChildren<UILabel>().text = null;
            break;
        case chara_categ.playername:
            go.GetComponentInChildren<UILabel>().text = null;
            break;
        case chara_categ.logwindow:
            UILabel mes = go.GetComponentInChildren<UILabel>();
            mes.text = null;
            // The log window's label becomes the target the log panel writes into.
            SequenceLogPanelController.getInstance().logmessage = mes;
            break;
        case chara_categ.nexticon:
            // The next icon starts hidden; SequenceHundleText shows it while a message is
            // displayed.
            NGUITools.SetActive( go, false );
            break;
        }
    }
    protected void call_Sequence_Initialize() {
        Debug.Log( "call_Sequence_Initialize" );
        // Builds the "initial" object under the VSequence GameObject, using the act name as the
        // index key.
        LoaderAttatch.CreateAutoComponentObjectFromIndex(
            LocationEntityBase<VSequence>.getInstance( ).gameObject,
            act.initial.ToString()
        );
    }

    protected void call_Sequence_Close() {
        LoaderAttatch.CreateAutoComponentObjectFromIndex(
            LocationEntityBase<VSequence>.getInstance( ).gameObject,
            act.close.ToString( )
        );
    }

    /// <summary>
    /// Constructing the step is enough to start its View coroutine, so the instance is not kept.
    /// </summary>
    public static void executeSkip() {
        Debug.Log( "call executeSkip" );
        new SequenceHundleSetupClose( LocationEntityBase<VSequence>.getInstance(),
                                      new UriElement { name = "executeSkip" } );
    }
    protected static void toExit() {
        Debug.Log( "call toExit" );
        new SequenceHundleExit( LocationEntityBase<VSequence>.getInstance( ), new UriElement { name = "toExit" } );
    }

    /// <summary>
    /// Fades run on the BackGroundFrame instance, with an element that carries only the duration
    /// and the seq name.
    /// </summary>
    protected static void toFadein( float t ) {
        new SequenceHundleFade( LocationEntityBase<BackGroundFrame>.getInstance( ), new UriElement { seq_time = t, seq = act.fadein.ToString( ) } );
    }
    protected static void toFadeout( float t ) {
        new SequenceHundleFade( LocationEntityBase<BackGroundFrame>.getInstance( ), new UriElement { seq_time = t, seq = act.fadeout.ToString( ) } );
    }
}
