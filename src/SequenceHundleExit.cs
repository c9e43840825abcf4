/*
 * Ends the whole sequence and reports finished at once; a queued action fades the mask out after
 * the sequence object is gone.
 */
using UnityEngine;
using System.Collections;

public  class SequenceHundleExit : ISequenceHundle {
    public SequenceHundleExit( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) {
    }

    public override bool isFinish( ) { return true; }

    public override IEnumerator View( ) {
        LLState_VSequence.callStateEndAllFinish( );
        var quename = "SequenceHundleExit.toFadeout";
        // The queued action waits until the VSequence instance no longer exists, then fades out
        // with zero duration.
        QueboxCollection.createQueboxAndAddQue(
            quename,
            () => LocationEntityBase<VSequence>.getInstance( ) == null,
            () => {
                Debug.Log( "call to {0}", quename );
                SequenceHundleFade.OutMask( 0.0f );
            } );
        yield break;
    }
}
