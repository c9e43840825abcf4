/*
 * Shows one story mission row and plays its scenario on click. SetMissionItem waits for scenario
 * master data, then shows the title, keeps the scenario id and binds the button. A click loads the
 * scenario through a LoadJsons_PlayScenario component. When loading finishes, it turns off the
 * other cameras, moves the audio listener to the UI camera, stops the lobby sound and BGM, and
 * starts a sequence. The sequence's end action restores all of these and reloads the mission list.
 * _IsPlayingScenario is shared by the click and both callbacks.
 */
using UnityEngine;
using System.Collections;

public class MissionItemStory : ScrollViewItemBase
{
    [SerializeField]
    int m_Script_ID;

    GameObject _CameraAnim;
    GameObject _Camera3D;
    GameObject _CameraPop;
    bool _IsPlayingScenario;

    protected virtual string ButtonObjectName { get { return this.gameObject.name; } }
    protected virtual string ButtonEventName { get { return "OnButtonClick"; } }
    protected virtual void OnButtonClick()
    {
        // Blocks repeated clicks. The flag is cleared in the action that runs after the scene
        // ends, or when loading reports a warning.
        if (_IsPlayingScenario)
            return;

        _IsPlayingScenario = true;

        this.gameObject.ReAddingComponent<LoadJsons_PlayScenario>();

        var param = ILoadJsonUserNlib<JsonData_PlayScenario, PlayScenarioResult>.GetInstance() as LoadJsons_PlayScenario;
        // The id comes from m_Script_ID, which SetMissionItem overwrites; before that it holds the
        // serialized value.
        param.m_senario_id = m_Script_ID;
        param.onWarning = (LoadJsons_PlayScenario.DataStatus status) =>
        {
            LoadJsons_PlayScenario.WarningMessage(status);
            this.gameObject.RemoveComponent<LoadJsons_PlayScenario>();
            _IsPlayingScenario = false;
        };

        param.onFinish = (_result) =>
        {
            ChangeActiveByCameraObject(false);
            var cam2d = GameObject.Find("UILayerAndCamera/Camera");
            // The listener goes on the UI camera while the other cameras are off, and the end
            // action removes it; if the camera is not found, neither step happens.
            if(cam2d != null) cam2d.AddComponent<AudioListener>();

            LocationEntityBase<Lobby>.getInstance().StopPlayBattleSettingSound();

            System.Action action = () =>
            {
                ChangeActiveByCameraObject(true);
                if(cam2d)cam2d.RemoveComponentImmediate<AudioListener>();
				SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home", true, 60f, null, null);
                LocationEntityBase<Lobby>.getInstance().StartPlayBattleSettingSound();

                _IsPlayingScenario = false;

                if(MissionListUIGridStory.GetInstance() == null) return;
                MissionListUIGridStory.GetInstance().Reload();
            };

            // The static property keeps only the latest sequence, since each playback overwrites
            // it.
            MissionItemStory.sequence = new LLState_VSequence(_result.fileName, action, null);
			BackGroundFrame.additive_state = MissionItemStory.sequence;
            SystemBase<AudioManager2>.Instance.StopBGM(1f);

            // The grid is told which story was played only when its instance exists.
            if(MissionListUIGridStory.GetInstance() == null) return;
            MissionListUIGridStory.GetInstance().PlayedMissionStory(m_Script_ID);
        };
    }

    //カメラのアクティブ切り替え
    protected void ChangeActiveByCameraObject(bool active)
    {
        // Each camera is cached after it is first found; one not found is searched for again on
        // the next call.
        if (_CameraAnim == null) _CameraAnim = GameObject.Find("Camera_anim/Camera");
        if (_CameraAnim != null) _CameraAnim.SetActive(active);
        if (_Camera3D == null) _Camera3D = GameObject.Find("UILayerAndCamera/Camera_3D");
        if (_Camera3D != null) _Camera3D.SetActive(active);
        if (_CameraPop == null) _CameraPop = GameObject.Find("UILayerAndCamera/Camera_pop");
        if (_CameraPop != null) _CameraPop.SetActive(active);

    }

    #region ミッションアイテムメソッド

    public static ILocationLoaderOnState sequence { get; set; }

    public void SetMissionItem(MissionDataListStory list)
    {
        // Adds a scenario loader to this object only when no instance is registered yet.
        if (ILoadJsonUserDefault<Scenario>.GetInstance() == null)
        {
            this.gameObject.AddComponent<LoadJsons_Scenario>();
        }

        LoadJsons_Scenario temp = ILoadJsonUserDefault<Scenario>.GetInstance() as LoadJsons_Scenario;

        StartCoroutine(
            WaitLoad(temp,
            () =>
            {
                setLabel("Label_explanatory", temp.Get<Scenario>(list.mstId.ToString()).title);
                m_Script_ID = list.mstId;
                setEventTrigger(ButtonObjectName, ButtonEventName);
            }
        ));
    }

    #endregion

    IEnumerator WaitLoad(LoadJsons_Scenario scenario, System.Action action)
    {
        // Polls once per frame with no timeout, then runs the action once loading reports done.
        while (!scenario.isLoaded())
        {
            yield return null;
        }

        action();
    }

}
