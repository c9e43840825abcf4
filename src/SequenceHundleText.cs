/*
 * Shows one line of dialogue: it fetches "speaker, message" text, logs it, and then reveals the
 * message one character per interval in the message label. Bracketed markup appears whole rather
 * than letter by letter. The first touch reveals the rest at once and the second ends the step.
 * The next icon's alpha tween starts once the text is complete, and labels and tween are reset
 * when the step ends.
 */
using UnityEngine;
using System.Collections;
using System;


public  class SequenceHundleText : ISequenceHundle {
    public SequenceHundleText( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) {
    }

    /// <summary>
    /// Count of message characters currently shown in the label.
    /// </summary>
    public int message_position;
    public override bool isFinish( ) {
        // Needs both full display and a touch. Because the loop clears touched when it jumps to
        // the end, a separate later touch is needed to finish.
        return message_position >= message_instance.message.Length && touched;
    }

    SequenceMessageBox message_instance;
    GameObject m_User;
    GameObject m_Message;
    GameObject m_Icon;
    public override IEnumerator View( ) {
        if( message_position == 0 ) {
            string nickName = "!nickName!";
            if( ParameterUserProfile.OwnerProfile != null ) {
                nickName = ParameterUserProfile.OwnerProfile.nickname;
            }
            // The speaker is the text before the first comma, and the message is everything after
            // it. For example "A, hi, there" gives speaker "A" and message "hi, there". With no
            // comma, IndexOf is -1, so both become the whole string.
            string messages = Messages.get( LocationEntityBase<VSequence>.getInstance( ).transform, element.name, nickName );
            message_instance = new SequenceMessageBox {
                user = messages.Split( ',' )[ 0 ].Trim( ),
                message = messages.Remove( 0, messages.IndexOf( "," ) + 1 ).Trim( ),
            };
            SequenceLogPanelController.getInstance( ).messagecollection.Add( message_instance );
            m_User = ISequenceHundle.getCharacter( chara_categ.playername );
            m_Message = ISequenceHundle.getCharacter( chara_categ.message );
            m_Icon = ISequenceHundle.getCharacter( chara_categ.nexticon );
        }


        m_User.GetComponentInChildren<UILabel>( ).text = message_instance.user;
        string str = message_instance.message;
        m_Icon.SetActive( true );
        TweenAlpha ta = m_Icon.GetComponentInChildren<TweenAlpha>( );
        if( ta == null ) {
            ta = m_Icon.AddComponent<TweenAlpha>( );
        }
        ta.ResetToBeginning( );
        ta.enabled = false;
        // The icon stays almost invisible with its tween off until the message is fully shown.
        m_Icon.GetComponentInChildren<UIWidget>( ).alpha = 0.01f;

        UILabel mes = m_Message.GetComponentInChildren<UILabel>( );
        mes.text = str;
        mes.text = string.Empty;

        string work = string.Empty;
        message_position = 0;
        while( !isFinish( ) ) {
            if( str.Length > 0 && message_position < str.Length ) {
                work = str.Substring( message_position, 1 );
                // A "[" jumps ahead to the next "]" so markup appears in one step. For "[b]Hi" the
                // position moves from 0 to 2, and the label shows "[b]", then "[b]H". An unclosed
                // "[" would run past the end of the string.
                if( work == "[" ) {
                    while( work != "]" ) {
                        message_position++;
                        work = str.Substring( message_position, 1 );
                    }
                }
                mes.text = message_instance.message.Substring( 0, ++message_position );
            }
            // A touch mid-reveal shows the whole message and is consumed, so it does not also end
            // the step.
            if( touched ) {
                message_position = message_instance.message.Length;
                mes.text = message_instance.message;
                this.touched = false;
            }

            // HACK; エラーにならないように処理を入れる
            if( m_User.GetComponentInChildren<UILabel>( ).text == string.Empty ) {
                m_User.GetComponentInChildren<UILabel>( ).text = message_instance.user;
            }

            // Starts the icon's blink once, the first time the full message is on screen.
            if( message_position >= message_instance.message.Length && !ta.enabled ) {
                ta.enabled = true;
            }
            // Each loop pass, one character or one tag, waits the configured message interval.
            yield return new WaitForSeconds( MyConfigure.interval_seqence_message_time );
        }
        // After finishing, the speaker and message labels are cleared and the icon tween is reset
        // and stopped.
        m_User.GetComponentInChildren<UILabel>( ).text = string.Empty;
        m_Message.GetComponentInChildren<UILabel>( ).text = string.Empty;
        ta.value = 0.01f;
        ta.ResetToBeginning( );
        ta.enabled = false;
    }
}
