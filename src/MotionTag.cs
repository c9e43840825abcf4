public enum MotionTag
{
	/// <summary>
	/// NONE is 0, so an unset tag plays nothing; ATK_SP is 14, so SHOT_01 is 15.
	/// </summary>
	NONE = 0,	//Animationなし
	IDLE02,		//待機2
	RUN,		//移動
	DASH,		//移動ダッシュ
	DOWN,		//アクション中DOWN
	DEATH,		//アクション中DEATH
	DAMAGE,		//アクション中1段目DAMAGE
	DAMAGE_02,	//アクション中2段目DAMAGE
	ATK_01,		//近接1撃目
	ATK_02,		//近接2撃目
	ATK_03,		//近接3撃目
	ATK_04,		//近接4撃目
	ATK_05,		//近接5撃目
	ATK_06,		//近接6撃目
	ATK_SP,	//近接Sp
	SHOT_01,	//射撃1撃目
	SHOT_02,	//射撃2撃目
	SHOT_03,	//射撃3撃目
	SHOT_04,	//射撃4撃目
	SHOT_05,	//射撃5撃目
	SHOT_06,	//射撃6撃目
	SHOT_07,	//射撃7撃目
	STEP_L,		//ステップ左
	STEP_R,		//ステップ右
	STEP_F,		//ステップ前
	STEP_B,		//ステップ後
	HOWL,		//吠える
	STUN,		//スタン
	LOSE,		//ロスト1
	SKILL,		//唸る
	SKILL_02,		//スキル
	HANGAR,		//格納中
	TURN_L,	//移動状態の旋回(左)
	TURN_R,	//移動状態の旋回(右)
}
