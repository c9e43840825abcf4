/*
 * Holds the settings of one element: combat values kept as MyUtility.CryptInt, plus plain
 * properties for battle setup, quest step splitting, virtual camera framing, cutins and home
 * banners. The parameterless constructor only sets the damage coefficient, so callers run init()
 * to give the CryptInt fields their starting values. Reading battlefield returns the stored text
 * passed through the inherited getIncludeParameter.
 */
using System;

using UnityEngine;


[Serializable()]
public class UriElement : UriElementBase
{
		/// <summary>
		/// The constructor does not set these CryptInt fields; init() assigns them.
		/// </summary>
		public MyUtility.CryptInt hitpoint;		//ヒットポイント（暗号化後）
		public MyUtility.CryptInt hitpointMax;	//ヒットポイント上限（暗号化後）
		public MyUtility.CryptInt energy;		//エネルギー（暗号化後）
		public MyUtility.CryptInt energyMax;	//エネルギー上限（暗号化後）
		public MyUtility.CryptInt st_offence;	//被攻撃優先度
		public MyUtility.CryptInt st_defence;	//被防御優先度
		public MyUtility.CryptInt st_critical;	//クリティカル度

		//
		//メソッド
		//

		//デフォルトコンストラクタ
		public UriElement() : base()
		{
				//状態
				this.st_damage_rateing 	= 1;	//降ダメージ係数
		}
		//初期化
		public void init()
		{
				// Hit points and energy start at 1 while their maximums and the three priority
				// values start at 0, so a fresh element holds 1 hit point against a maximum of 0
				// until a maximum is assigned.
				this.hitpoint 		= new MyUtility.CryptInt (1);	//ヒットポイント（暗号化後）
				this.hitpointMax 	= new MyUtility.CryptInt (0);	//ヒットポイント上限（暗号化後）
				this.st_offence		= new MyUtility.CryptInt(0);	//被攻撃優先度
				this.st_defence		= new MyUtility.CryptInt(0);	//被防御優先度
				this.st_critical	= new MyUtility.CryptInt(0);	//クリティカル度
				this.energy 		= new MyUtility.CryptInt (1);	//エネルギー（暗号化後）
				this.energyMax 		= new MyUtility.CryptInt (0);	//エネルギー上限（暗号化後）

				return;
		}

		//
		//プロパティ定義カスタマイズプロパティ
		//

		public string BattleReqBgm { get; set; }
		public string Animator_Controll_Awake { get; set; }
		public bool Dont_Animator_Controll { get; set; }
		public bool Dont_Attach_AspectUtility { get; set; }

		public string seq { get; set; }
		public float seq_time { get; set; }
		public string seq_value { get; set; }
		public string math_attach { get; set; }//コンポーネント名称
		public string guid { get; set; }
		public string filter { get; set; }
		public string inventoryId { get; set; }

		//クエスト分解を行う場合、クエスト読み込み最大数
		public int step_load_max { get; set; }
		//クエスト分解を行うクエストの個別のラベル名
		public string step_id { get; set; }
		//approbriate檻内操作の許可 default false
		public bool step_in_loop { get; set; }
		//approbriate檻実行を何回に一度行うか
		public int step_in_loop_interval { get; set; }
		//approbriate檻内操作 comand 親参照
		public string step_in_loop_parent { get; set; }
		//approbriate檻内操作 comand 操作文
		public string step_in_loop_man { get; set; }
		//実行契機を他の段階と整合する際に用いる 再生トリガの左辺に記述 
		public string step_the_trigger_id { get; set; }

		/// <summary>
		/// Like the other step_ properties, a plain auto property with no checks; an unset string
		/// stays null and an unset int 0.
		/// </summary>
		public string step_clear_condition { get; set; }

		//
		//プロパティ定義規定プロパティ
		//

		private string _battlefield;
		public string	battlefield{
				get {
						// The setter keeps the raw text, and each read resolves it again through
						// getIncludeParameter, so every read reflects that method's current
						// result.
						return	getIncludeParameter(_battlefield);
				}
				set {
						_battlefield = value;
				}
		}	//配置フィールド

		public string	linkid { get; set; }				//リンク先
		public bool		challengequest { get; set; }		//尻尾フラグ

		public int	level { get; set; }						//レベル
		public int	group_num { get; set; }					//グループNo
		public bool	is_boss { get; set; }					//ボスフラグ
		public bool is_rand { get; set; }
		public int	skillpoint { get; set; }				//スキルポイント
		public bool	is_storm { get; set; }					//乱入フラグ
		public bool	is_charge { get; set; }					//衝撃力フラグ
		/// <summary>
		/// Starts at 1 from the constructor, unlike the other int properties, which start at 0.
		/// </summary>
		public int	st_damage_rateing { get; set; }			//降ダメージ係数
		public int	st_attribute { get; set; }				//ステータス属性
		public int	damage_attribute { get; set; }			//被ダメージ属性
		public int	damage_rate_attribute { get; set; }		//被ダメージ係数属性
		public bool is_skill { get; set; }					//技フラグ
		public int	common_type { get; set; }				//common処理取得データタイプ
		public int	damage_flg { get; set; }				//被ダメージ有無

		public int	direct_damage { get; set; }				//直接被ダメージ
		public int	indirect_damage { get; set; }			//間接被ダメージ
		public int	dying_damage { get; set; }				//瀕死時被ダメージ
		public int	self_damage { get; set; }				//自傷ダメージ

		public string target_inventory_id { get; set; }			//ターゲットインベントリID
		public int	target_attribute { get; set; }				//ターゲット属性

		//vcamera
		public int	orthographic			{ get; set; }
		public float side					{ get; set; }
		public float distance					{ get; set; }
		public float height					{ get; set; }
		public float positionDamping			{ get; set; }
		public float rotationDamping			{ get; set; }
		public float diffSpeed					{ get; set; }
		public float nearClipPlane				{ get; set; }
		public float farClipPlane				{ get; set; }
		/// <summary>
		/// Field of view and orthographic size each come in three variants, suffixed _s, _m and _l.
		/// </summary>
		public int	fieldOfView_s				{ get; set; }
		public int	fieldOfView_m				{ get; set; }
		public int	fieldOfView_l				{ get; set; }
		public float orthographicSize_s			{ get; set; }
		public float orthographicSize_m			{ get; set; }
		public float orthographicSize_l			{ get; set; }
		public string viewportname				{ get; set; }
		public string sortDialogName				{ get; set; }
		public string filterDialogName				{ get; set; }

		public string CutinID					{ get; set; }

		public string balloon					{ get; set; }

		//homebanner 
		public string homebanner_Navigation	{ get; set; }//表示onlineコンテンツ
		/// <summary>
		/// A plain int with no range check; 0 when unset.
		/// </summary>
		public int homebanner_Interval	{ get; set; }//表示タイミング
		
}
