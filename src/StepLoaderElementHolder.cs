/*
 * Component on the controller's object that holds the limiter setting from setEnemyLimiter and an
 * Element copy.
 */
using UnityEngine;

public class StepLoaderElementHolder : MonoBehaviour
{
		public StepLoaderController.CustomLimiterSetting customLimiterSetting;
		public StepLoaderController.Element element;
}
