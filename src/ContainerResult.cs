/*
 * Seeds a gacha result screen from the container-result lobby state on awake, starting at the
 * detail step with container-specific event components.
 */
using UnityEngine;

public class ContainerResult : GachaResult
{
	#region Unity Message
	protected override void awakeControll ()
	{
		var additionInstance = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Lobby_ContainerResult> ();
		m_gachaMainResult = additionInstance.GachaResult;
		m_gachaMainSetting = additionInstance.GachaSetting;
		m_gachaResultStep = GachaResultStep.STEP_INIT_DETAIL;
		
		// The container event component is stored in the base class's result event field.
		m_APEvent_Lobby_GachaResult = this.gameObject.AddComponent<APEvent_Lobby_ContainerResult>();
		gameObject.AddComponent<APEvent_Lobby>();
		
		nowGachaResultObject = Lobby_ContainerResult.getInstance().gameObject;
		
	}
	#endregion
}
