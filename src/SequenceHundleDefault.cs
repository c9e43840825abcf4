using UnityEngine;
using System.Collections;

/// <summary>
/// A step whose act has no handler of its own (none): it does nothing and is finished at once.
/// </summary>
public  class SequenceHundleDefault : ISequenceHundle {
    public SequenceHundleDefault( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) { }
    public override bool isFinish( ) { return true; }

    public override IEnumerator View( ) {
        yield break;
    }
}
