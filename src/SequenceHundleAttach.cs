using UnityEngine;
using System.Collections;

/// <summary>
/// Registers the object this step loaded as a character under the step's name, so later steps
/// (action, shake, active, rest, flash) of that name act on it. Finished at once.
/// </summary>
public  class SequenceHundleAttach : ISequenceHundle {
    public SequenceHundleAttach( MonoBehaviour from, UriElement item ) : base( from, item ) { }

    /// <summary>
    /// The object exists only once the loader has run the step's decorator, which happens before
    /// this is called.
    /// </summary>
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) {
        if( valvoria != null && valvoria.newpref != null ) {
            setCharaceter( chara_categ.chara, element, valvoria.newpref );
        }
        return this;
    }
    public override void close( ) { }
    public override bool isFinish( ) { return true; }

    public override IEnumerator View( ) {
        yield break;
    }
}
