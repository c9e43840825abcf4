using UnityEngine;
using System.Collections;

/// <summary>
/// Opens the scene: builds the sequence UI (the "initial" index) and lifts the mask over seq_time
/// seconds. The step lasts as long as the fade.
/// </summary>
public  class SequenceHundleSetupInitialize : ISequenceHundle {
    public SequenceHundleSetupInitialize( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) { }

    public override bool isFinish( ) {
        return Time.time - starttime >= element.seq_time;
    }

    public override IEnumerator View( ) {
        call_Sequence_Initialize( );
        toFadeout( element.seq_time );
        yield break;
    }
}
