/*
 * Fades the mask in or out over element.seq_time and reports finished only when the mask manager
 * calls back.
 */
using UnityEngine;
using System.Collections;


public  class SequenceHundleFade : ISequenceHundle {
    public bool moved;
    public SequenceHundleFade( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }

    public override void close( ) {
    }

    public override bool isFinish( ) {
        return moved;
    }

    public override IEnumerator View( ) {
        GameObject _target = LocationEntityBase<VSequence>.getInstance( ).gameObject;
        // Each run adds another AttachSequenceHundle to the VSequence object. Its callback sets
        // moved, and the EventDelegate names setMovindFromAnime so the mask manager can call it
        // when the fade ends.
        var action_hundler = _target.AddComponent<AttachSequenceHundle>( );
        action_hundler.callback += () => moved = true;
        EventDelegate setevent = new EventDelegate( action_hundler, AttachSequenceHundle.callback_methodname );

        Debug.Log( "set mask ...{0}", element.seq );
        act seq = getSeq( element );
        switch( seq ) {
        case act.fadein:
        // Any act other than fadeout fades in.
        default:
            InMask( element.seq_time, setevent );
            break;
        case act.fadeout:
            OutMask( element.seq_time, setevent );
            break;
        }
        yield break;
    }

    /// <summary>
    /// Static entry points, also used without a step (for example by SequenceHundleExit); with no
    /// setevent nobody is notified.
    /// </summary>
    public static void OutMask( float time = 0.0f, EventDelegate setevent = null ) {
        OneTimeMaskManager.OutMask( typeof( SequenceHundleFade ), time, setevent );
    }
    public static void InMask( float time = 0.0f, EventDelegate setevent = null ) {
        // Only the fade-in passes the extra "UINGUI" argument to the mask manager.
        OneTimeMaskManager.InMask( typeof( SequenceHundleFade ), time, "UINGUI", setevent );
    }
}
