/*
 * Data-driven action run against a camera target: tgt and command are enum names parsed on each
 * StartAction call, and parameter is read according to the command.
 */
using UnityEngine;

[System.Serializable]
public class CameraTriggerAction
{
    private enum Command
    {
        Motion,
        Scale,
        Position,
        Rotate,
        SendMessage,
        Effect,
    }

    public string tgt;
    public string command;
    public string parameter;

	/// <summary>
	/// Enum.Parse here is case-sensitive and throws on a name outside the enum or on a null string.
	/// </summary>
	private CameraEntity_TargetTelegram.tgt GetTarget{get{return (CameraEntity_TargetTelegram.tgt)System.Enum.Parse(typeof(CameraEntity_TargetTelegram.tgt), tgt);}}
	private Command GetCommand{get{return (Command)System.Enum.Parse(typeof(Command), command);}}

    public void StartAction()
    {
	    var target = CameraController.GetInstance().current_stacksetting.getTargetFromEntry(GetTarget);
	
	    if (!target)return;
	
	    switch (GetCommand)
	    {
	        case Command.Motion:
	            var characterCore = target.GetComponent<CharacterCore>();
	            var tag = MyRefretion.parseEnum<MotionTag>(parameter);
	            characterCore.Motion.PlayMotion(tag, false);
	            break;
	        case Command.Position:
	            target.transform.position = MyRefretion.convertVector3(parameter);
	            break;
	        case Command.Scale:
	            target.transform.localScale = MyRefretion.convertVector3(parameter);
	            break;
	        case Command.Rotate:
	            // Rotate turns the target to face the given world point rather than setting
	            // angles.
	            target.transform.LookAt(MyRefretion.convertVector3(parameter));
	            break;
	        case Command.SendMessage:
	            target.SendMessage(parameter, SendMessageOptions.DontRequireReceiver);
	            break;
	        case Command.Effect:
	        	// The Effect parameter is "particleName" or "particleName|offset"; an empty or
	        	// missing offset part gives Vector3.zero.
	        	string[] path = parameter.Split('|');
				Vector3 offset = Vector3.zero;
				if(path.Length > 1 && !path[1].IsNullOrEmpty())
					offset = MyRefretion.convertVector3(path[1]);
	            ParticleController controller = ParticleManager.View(target, path[0], offset);
				if (controller == null)
				{
					Debug.LogError("CameraStack Erorr:Not Find Particle. Name:{0}", path[0]);
				}
				else{
					controller.UseGameTime = false;
					controller.UseWorlPosition = true;
				}
				break;
		}
    }
}
