using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes the character named by the step once by seq_value ("x,y,z") over seq_time seconds. The
/// step ends when the character is back in place.
/// </summary>
public  class SequenceHundleShake : ISequenceHundle {
    public bool moved;
    public SequenceHundleShake( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) { }

    public override bool isFinish( ) {
        return moved;
    }

    public override IEnumerator View( ) {
        GameObject _target = getCharacter( element );
        var action_hundler = _target.AddComponent<AttachSequenceHundle>( );
        action_hundler.callback += () => {
            moved = true;
            Object.Destroy( action_hundler );
        };

        string[] values = element.seq_value.Split( ',' );
        var setting = new NGUIUtil_TweenController.Setting( );
        setting.target = _target;
        setting.pos = new Vector3( float.Parse( values[ 0 ] ), float.Parse( values[ 1 ] ), float.Parse( values[ 2 ] ) );
        setting.time = element.seq_time;
        NGUIUtil_TweenController.BeginShake( setting, AttachSequenceHundle.callback_methodname );
        yield break;
    }
}
