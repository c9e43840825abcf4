using UnityEngine;
using System.Collections;

/// <summary>
/// Closes the scene: the mask comes down over seq_time seconds, then the "close" index is built and
/// the sequence exits. Skip runs this with no time.
/// </summary>
public  class SequenceHundleSetupClose : ISequenceHundle {
    public bool closed;
    public SequenceHundleSetupClose( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) { }

    public override bool isFinish( ) {
        return closed;
    }

    public override IEnumerator View( ) {
        toFadein( element.seq_time );
        if( element.seq_time > 0 ) {
            yield return new WaitForSeconds( element.seq_time );
        }
        call_Sequence_Close( );
        toExit( );
        closed = true;
    }
}
