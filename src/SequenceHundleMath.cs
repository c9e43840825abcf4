/*
 * Computes a random number and stores it as a string under element.math_attach in the result
 * dictionary of the owning LoadPrefabs, then saves. seq_value is comma separated: operation, type,
 * range. isFinish is always true, and all work happens when View first runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public  class SequenceHundleMath : ISequenceHundle {

    public SequenceHundleMath( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) {
    }

    public override bool isFinish( ) {
        return true;
    }

    public enum math {
        random,
    }

    /// <summary>
    /// The owner must be a LoadPrefabs. Otherwise this logs an error and returns a new empty
    /// dictionary, so anything written to it is lost.
    /// </summary>
    Dictionary<string,string> getdictionary () {
        LoadPrefabs a = owner as LoadPrefabs;
        if( a ) {
            return SequenceMathResult.Set( a.mathresultkey );
        }
        Debug.LogError( "SequenceHundleMath error @ loadprefab is null" );
        return new Dictionary<string, string>();
    }

    public override IEnumerator View( ) {
        // For example "random, int, 1-6" gives values[0] "random", values[1] " int" and values[2]
        // " 1-6". Only values[1] is trimmed by isInt, and the range is trimmed below.
        string[] values = element.seq_value.Split( ',' );
        math m = ( math )System.Enum.Parse( typeof( math ), values[ 0 ] );
        System.Func<bool> isInt = () => values[ 1 ].Trim( ) == "int";

        switch( m ) {
        case math.random:
            // An existing key whose name contains "save" is kept, and the step ends without
            // calling StoreSavedata. Any other existing key is removed so Add below does not throw
            // on a duplicate.
            if( getdictionary().ContainsKey( element.math_attach ) ) {
                if( element.math_attach.IndexOf( "save" ) >= 0 ) {
                    yield break;
                }
                else {
                    getdictionary().Remove( element.math_attach );
                }
            }
            string[] range = values[ 2 ].Trim( ).Split( '-' );
            if( isInt( ) ) {
                int min = int.Parse( range[ 0 ].Trim( ) );
                int max = int.Parse( range[ 1 ].Trim( ) );
                // Unity's integer Random.Range excludes max, so "1-6" yields 1 to 5. The float
                // overload below includes max.
                string r = UnityEngine.Random.Range( min, max ).ToString( );
                getdictionary().Add( element.math_attach, r );
            }
            else {
                float min = float.Parse( range[ 0 ].Trim( ) );
                float max = float.Parse( range[ 1 ].Trim( ) );
                string r = UnityEngine.Random.Range( min, max ).ToString( );
                getdictionary().Add( element.math_attach, r );
            }
            break;
        }
        // Reached after every new value is written, so each new result is saved.
        SequenceMathResult.StoreSavedata( );
        yield break;
    }
}
