/*
 * Reports the end of the tutorial to the EndTutorial API, posting whether to initialise the game
 * and whether it was skipped. The reply is read as the empty TutorialBattleResultData.
 */
using System.Collections.Generic;
using LitJson;

public class LoadJsons_EndTutorial : ILoadJsonUserNlib<JsonData, TutorialBattleResultData>
{
  

    //=============================
    //変数宣言
    //=============================
    private int _Init_Game;
    private bool _SkipFlag;


    /// <param name="init_game">0: 初期化しない 1: 初期化</param>
    public int Init_Game { set { _Init_Game = value; } }
    /// <param name="skipflag">0: 通常終了  1: スキップ終了</param>
    public bool SkipFlag { get { return _SkipFlag; } set { _SkipFlag = value; } }

    public override string getMyApiName() { return ApiTarget.Name.EndTutorial.ToString(); }

    /// <summary>
    /// 引数
    /// </summary>
    protected override Dictionary<string, object> getNlibPostParameter() {
        Dictionary<string, object> paramA = new Dictionary<string, object>();
        paramA.Add("init_game", _Init_Game);
        // The bool becomes 1 for a skipped tutorial and 0 for a normal finish, since the server
        // takes a number.
        paramA.Add("skip_flag", _SkipFlag==true?1:0);
        return paramA;
    }
}
