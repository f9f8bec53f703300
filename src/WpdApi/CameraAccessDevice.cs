using System;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;
using static PortableDeviceApiLib.PortableDeviceConstants;

namespace WpdApi
{
    public partial class CameraAccess : IPortableDeviceEventCallback
    {
        /// <summary>
        /// Drives the camera that WPD has opened.
        /// </summary>
        /// <param name="device">The opened camera; it is kept behind a handle until the camera is removed.</param>
        public CameraAccess(PortableDevice device)
        {
            this.pDevice = GCHandle.ToIntPtr(GCHandle.Alloc(device));
            device.Advise(0, this, null, out this.eventRegistrationCookie);
        }

        /// <summary>
        /// Raises the CameraAccess event that answers the camera's event; other events are ignored.
        /// </summary>
        int IPortableDeviceEventCallback.OnEvent(PortableDeviceValues pEventParameters)
        {
            object eventId;
            object value;
            pEventParameters.GetValue(ref WPD_EVENT_PARAMETER_EVENT_ID, out eventId);
            if (pEventParameters.GetValue(ref WPD_EVENT_PARAMETER_OPERATION_PROGRESS, out value) >= 0)
            {
                this.OnTransferProgress(Convert.ToInt32(value));
            }
            else if (WPD_EVENT_OBJECT_TRANSFER_REQUESTED.Equals(eventId))
            {
                pEventParameters.GetValue(ref WPD_OBJECT_ID, out value);
                IntPtr objectId = Marshal.StringToHGlobalUni((string)value);
                try
                {
                    this.OnTransferRequested(objectId);
                }
                finally
                {
                    Marshal.FreeHGlobal(objectId);
                }
            }
            else if (WPD_EVENT_OBJECT_UPDATED.Equals(eventId))
            {
                this.OnSettingsChanged();
            }
            else if (WPD_EVENT_DEVICE_CAPABILITIES_UPDATED.Equals(eventId))
            {
                this.OnLensChanged();
            }
            else if (WPD_EVENT_DEVICE_REMOVED.Equals(eventId))
            {
                this.OnDeviceRemoved();
            }
            return 0;
        }

        /// <summary>
        /// Sends a release stage to the camera.
        /// </summary>
        /// <param name="releaseStage">The stage: 0 shutter, 1 autofocus or AE start, 2 autofocus release, 14 keep active.</param>
        /// <param name="releaseParameter">The stage's parameter.</param>
        /// <returns>The camera's PTP response code (0x2001 is OK), the HRESULT of a failed command,
        /// or E_POINTER (0x80004003) when there is no camera.</returns>
        public int Release(uint releaseStage, uint releaseParameter)
        {
            if (this.pDevice == IntPtr.Zero)
            {
                return unchecked((int)0x80004003);
            }
            PortableDevice device = (PortableDevice)GCHandle.FromIntPtr(this.pDevice).Target;
            PortableDeviceValues parameters = new PortableDeviceValues();
            parameters.SetValue(ref WPD_PROPERTY_MTP_EXT_OPERATION_CODE, PTP_OPCODE_LERELEASE);
            parameters.SetValue(ref WPD_PROPERTY_MTP_EXT_OPERATION_PARAMS, new uint[] { releaseStage, releaseParameter });
            PortableDeviceValues results;
            int hr = device.SendCommand(0, parameters, out results);
            if (hr < 0)
            {
                return hr;
            }
            object responseCode;
            hr = results.GetValue(ref WPD_PROPERTY_MTP_EXT_RESPONSE_CODE, out responseCode);
            return hr < 0 ? hr : (int)(uint)responseCode;
        }
    }
}
