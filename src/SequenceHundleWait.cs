using UnityEngine;
using System.Collections;

/// <summary>
/// Waits seq_time seconds from the start of the step.
/// </summary>
public  class SequenceHundleWait : ISequenceHundle {
    public SequenceHundleWait( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) { }

    public override bool isFinish( ) {
        return Time.time - starttime >= element.seq_time;
    }

    public override IEnumerator View( ) {
        yield break;
    }
}
