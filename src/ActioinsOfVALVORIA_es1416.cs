/*
 * Adapts the loaded VALVORIA object to the loader's screen and font settings. Components on the
 * root are handled first. Children, inactive ones included, are then handled in two screen modes
 * that exclude each other. With screen_fit_height set, every UIRoot gets a fresh
 * NGUIUtil_ScalableUIRoot. Otherwise, unless the element opts out, every camera that does not draw
 * into a RenderTexture gets a fresh AspectUtility. Font defaults are filled in next, and
 * base.PostAction runs only after all of this.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

/// <summary>
/// Post-load setup for the loaded object VALVORIA. It covers animator control, UI root scaling, camera
/// aspect and default fonts.
/// </summary>
public class ActioinsOfVALVORIA_es1416 :ActionsOfVALVORIADefault {
		public ActioinsOfVALVORIA_es1416() : base() {
		}
		public override void PreAction() {
				base.PreAction();
		}

		public override void PostAction() {
				UriElement e = VALVORIA.element;
				if (VALVORIA.GetComponent<Animator>() != null && VALVORIA.GetComponent<UIPanel>() != null) {
						if (e.Dont_Animator_Controll == false) {
								BRINENEX_Animator_Controll ani = VALVORIA.AddComponent<BRINENEX_Animator_Controll>();
								if (!string.IsNullOrEmpty(e.Animator_Controll_Awake)) {
										// Enum.Parse matches the string against member names of
										// types case-sensitively and throws ArgumentException for
										// an unknown name, so a misspelt Animator_Controll_Awake
										// stops the rest of PostAction.
										ani.AwakeType = (BRINENEX_Animator_Controll.types)Enum.Parse(typeof(BRINENEX_Animator_Controll.types), e.Animator_Controll_Awake);
								}
						}
				}

				if (VALVORIA.GetComponent<UIRoot>() != null) {
						UIRoot lpr = VALVORIA.GetComponent<UIRoot>();
						lpr.scalingStyle = LoaderSetting.instance.screen_scalingStyle;
						// Minimum and maximum height both take the same manual height, which pins
						// the root to one fixed height.
						lpr.minimumHeight = LoaderSetting.instance.screen_manualHeight;
						lpr.maximumHeight = LoaderSetting.instance.screen_manualHeight;
				}

				//LoaderSetting.instance.screen_fit_height == true の時は、UIRootにNGUIUtil_ScalableUIRootを付与する
				if (LoaderSetting.instance.screen_fit_height == true) {
						if (VALVORIA.GetComponentsInChildren<UIRoot>(true).Length > 0) {
								foreach (UIRoot r in VALVORIA.GetComponentsInChildren<UIRoot>(true)) {
										//念のため、NGUIUtil_ScalableUIRootがあったら削除
										foreach (NGUIUtil_ScalableUIRoot nsr in r.gameObject.GetComponentsInChildren<NGUIUtil_ScalableUIRoot>(true)) {
												// Removal covers the whole subtree of each root, so
												// a scalable component on a nested root is also
												// removed before one is added back per root.
												UnityEngine.Object.Destroy(nsr);
										}
										r.gameObject.AddComponent<NGUIUtil_ScalableUIRoot>();
								}
						}
				}

				//画面の高さに合わせない場合は、カメラにAspectUtilityを適用
				//適用したくないカメラに対しては、Dont_Attach_AspectUtilityを設定することで回避
				if (LoaderSetting.instance.screen_fit_height == false && e.Dont_Attach_AspectUtility == false) {
						if (VALVORIA.GetComponentsInChildren<Camera>(true).Length > 0) {
								foreach (Camera c in VALVORIA.GetComponentsInChildren<Camera>(true)) {
										if (c.targetTexture != null) {
												//RenderTextureに書き込むカメラは処理の対象外にする
												continue;
										}
										//念のため、AspectUtilityがあったら削除
										foreach (AspectUtility au in c.gameObject.GetComponentsInChildren<AspectUtility>(true)) {
												UnityEngine.Object.Destroy(au);
										}
										c.gameObject.AddComponent<AspectUtility>();
								}
						}
				}
				if (VALVORIA.GetComponentsInChildren<UILabel>(true).Length > 0) {
						foreach (UILabel l in VALVORIA.GetComponentsInChildren<UILabel>(true)) {
								// Only labels without a font get the default; labels that already
								// have one keep it.
								if (l.ambigiousFont == null) {
										l.ambigiousFont = LoaderSetting.instance.getDefaultFont;
								}
						}
				}

				// プレファブリンク内のオブジェクトにフォント設定処理を付与する
				if (VALVORIA.GetComponentsInChildren<BRINENEX_PrefabLink>(true).Length > 0) {
						foreach (BRINENEX_PrefabLink pl in VALVORIA.GetComponentsInChildren<BRINENEX_PrefabLink>(true)) {
								pl.gameObject.AddComponent<VALVORIAPostAction_SetFont>();
						}
				}

				base.PostAction();
		}

		public override void OnLoad() {
				base.OnLoad();
		}
}
