using UnityEngine;

public partial class UserTestSettingManager : SingletonMonoBehaviour<UserTestSettingManager>
{

	

}
