/*
 * Stage action that turns a camera on or off: Execute writes On to its enabled flag, and
 * GetStateId reports the matching camera flag.
 */
using UnityEngine;
using Belvevik.StateManager.API;

namespace Belvevik.StateManager.Client.Actions
{
	public class CameraEnableUIAction: UIAction
	{
		Camera _camera;
	
		public CameraEnableUIAction(Component camera, bool on)
		{
			// The component must be a Camera, or this cast throws InvalidCastException.
			_camera = (Camera)camera;
			On = on;
		}

        public override int GetStateId()
        {
            if (On)
            {
                return (int)UIStates.ACTIVATE_CAMERA;
            }
            return (int)UIStates.DEACTIVATE_CAMERA;
        }

		public override void Execute()
		{			
			_camera.enabled = On;
		}
	}
}
