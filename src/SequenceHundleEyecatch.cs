/*
 * Shows the eyecatch object, makes sure it has a BRINENEX_Animator_Controll with auto-play off,
 * plays the game-start sound and keeps its Animator. isFinish then waits for at least 30 polls.
 * After that it reports done only once layer 0 of the Animator is in the
 * "<AnimatorLayer>.UI_layout_short_clip2@end" state. close hides the object.
 */
using UnityEngine;
using System.Collections;

public  class SequenceHundleEyecatch : ISequenceHundle {

    public SequenceHundleEyecatch( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }

    public override void close( ) {
        if( anim )
            anim.gameObject.SetActive( false );
    }

    int framecount;
    int framelimit = 30;
    BRINENEX_Animator_Controll ctr;
    Animator anim;
    static string animation_disable = "UI_layout_short_clip2@end";

    public override bool isFinish( ) {
        // Counts calls to isFinish, not rendered frames. Calls 1 to 29 return false, and from call
        // 30 on the Animator state is checked.
        framecount++;
        if( framecount < framelimit )
            return false;
        // The state hash is rebuilt from the controller's layer name on each call.
        return anim.GetCurrentAnimatorStateInfo( 0 ).fullPathHash == Animator.StringToHash( string.Format( "{0}.{1}", ctr.AnimatorLayer, animation_disable ) );
    }

    public override IEnumerator View( ) {
        GameObject cc = getCharacter( chara_categ.eyecatch );
        cc.SetActive( true );
        ctr = cc.GetComponent<BRINENEX_Animator_Controll>( );
        if( ctr == null ) ctr = cc.AddComponent<BRINENEX_Animator_Controll>( );
        if( ctr ) {
            ctr.isAutoPlay = false;
            SystemBase<AudioManager2>.Instance.ReqSE( "se_GameStart", null );
        }
        anim = cc.GetComponent<Animator>( );
        yield break;
    }
}
