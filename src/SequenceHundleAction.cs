using UnityEngine;
using System.Collections;

/// <summary>
/// Plays an animation of the character named by the step: seq_value is the animator trigger. The
/// step lasts seq_time seconds.
/// </summary>
public  class SequenceHundleAction : ISequenceHundle {
    public SequenceHundleAction( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) { }

    public override bool isFinish( ) {
        return Time.time - starttime >= element.seq_time;
    }

    public override IEnumerator View( ) {
        GameObject _target = getCharacter( element );
        Animator anim = _target.GetComponentInChildren<Animator>( );
        if( anim != null ) {
            anim.SetTrigger( element.seq_value );
        }
        yield break;
    }
}
