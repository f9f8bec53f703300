using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

internal delegate void CallbackDelegate();
internal delegate void CallbackDelegateString(IntPtr objectId);

namespace WpdApi
{
    public partial class CameraAccess
    {
        /// <summary>
        /// Operation codes for the vendor-specific PTP commands; each is a 16-bit value as PTP
        /// requires, and all fall in the 0x9001 to 0x9007 range.
        /// </summary>
        static ushort PTP_OPCODE_LEOPENLESESSION = 0x9005;
        static ushort PTP_OPCODE_LECLOSELESESSION = 0x9006;
        static ushort PTP_OPCODE_LERELEASE = 0x9004;
        static ushort PTP_OPCODE_LEGETLENSPARAMETER = 0x9003;
        static ushort PTP_OPCODE_LEGETCAMERASETTINGS = 0x9002;
        static ushort PTP_OPCODE_LESETCAMERASETTINGS = 0x9001;
        static ushort PTP_OPCODE_LEREQUESTOBJECTTRANSFERREADY = 0x9007;
        
        public event EventHandler SettingChange;
        public event EventHandler LensChange;
        /// <summary>
        /// This event occurs when the camera operates devices of the camera (close the lens cap, press the power button, etc.).
        /// </summary>
        public event EventHandler DeviceRemoved;
        /// <summary>
        /// This event occurs when the camera makes a transfer request.
        /// </summary>
        public event EventHandler<TransferRequestEventArgs> TransferRequest;
        /// <summary>
        /// This event occurs when the transfer progress is notified.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> TransferProgress;
        
        /// <summary>
        /// Process the camera function.
        /// </summary>
        /// <param name="releaseStage"></param>
        /// <returns></returns>
        public int Release(uint releaseStage) 
        {
            // Passes zero as the second argument, so callers choose only the stage.
            return Release(releaseStage, 0);
        }
        /// <summary>
        /// Verify or change the camera settings or issue an instruction to the camera on the PC.
        /// </summary>
        /// <returns></returns>
        public int Release()
        {
            // Stage 0 with a zero second argument; the other helpers differ only in the stage
            // number.
            return Release(0, 0);
        }
        /// <summary>
        /// AE (exposure) lock operation When operating a camera from a PC, the AE (exposure) lock operation must start.
        /// </summary>
        public void AEStart()
        {
            // Sends stage 1, the same stage AutoFocusPush sends, so the two requests cannot be
            // told apart by the camera call alone.
            Release( 1, 0);
        }

        /// <summary>
        /// Cancel autofocus operation.
        /// </summary>
        public void AutoFocusRelease()
        {
            // Stage 2 ends a focus operation begun with stage 1.
            Release( 2, 0);
        }
        /// <summary>
        /// Autofocus operation.
        /// </summary>
        public void AutoFocusPush()
        {
            // Stage 1 is shared with AEStart.
            Release(1, 0);
        }
        /// <summary>
        /// Confirm whether the camera is active.
        /// </summary>
        public void KeepCameraActive()
        {
            // Stage 14 is sent only to keep the session alive; callers ignore the result, as with
            // the other void helpers.
            Release(14, 0);
        }
        
        protected void raise_SettingChange(object sender, EventArgs e)
        {
            // Copying the handler first means a subscriber removed on another thread between the
            // null check and the call cannot cause a null invocation.
            EventHandler s = this.SettingChange;
            if ((s != null))
            {
                s(sender, e);
            }
        }
        
        protected void raise_LensChange(object sender, EventArgs e)
        {
            EventHandler s = this.LensChange;
            if ((s != null))
            {
                s(sender, e);
            }
        }
        
        protected void raise_DeviceRemoved(object sender, EventArgs e)
        {
            EventHandler s = this.DeviceRemoved;
            if ((s != null))
            {
                s(sender, e);
            }
        }
        
        protected void raise_TransferRequest(object sender, TransferRequestEventArgs e)
        {
            EventHandler<TransferRequestEventArgs> s = this.TransferRequest;
            if ((s != null))
            {
                s(sender, e);
            }
        }
        
        protected void raise_TransferProgress(object sender, ProgressChangedEventArgs e)
        {
            EventHandler<ProgressChangedEventArgs> s = this.TransferProgress;
            if ((s != null))
            {
                s(sender, e);
            }
        }
        
        /// <summary>
        /// Raises LensChange with this instance as sender and empty arguments.
        /// </summary>
        private void OnLensChanged()
        {
            EventHandler lensChanged = this.LensChange;
            EventArgs e = new EventArgs();
            if (lensChanged != null)
            {
                lensChanged(this, e);
            }
        }
        
        private void OnSettingsChanged()
        {
            EventHandler settingChanged = this.SettingChange;
            EventArgs e = new EventArgs();
            if (settingChanged != null)
            {
                settingChanged(this, e);
            }
        }
        
        private void OnDeviceRemoved()
        {   
            // Clearing the handle before raising DeviceRemoved means handlers already see a zero
            // device pointer.
            this.pDevice = IntPtr.Zero;
            EventHandler eventRemoved = this.DeviceRemoved;
            EventArgs e = new EventArgs();
            if (eventRemoved != null)
            {
                eventRemoved(this, e);
            }
        }

        private void OnTransferProgress(int progressPercentage)
        {
            EventHandler<ProgressChangedEventArgs> transferProgress = this.TransferProgress;
            // The percentage is passed through without range checking; the user state is always
            // null.
            ProgressChangedEventArgs e = new ProgressChangedEventArgs(progressPercentage, null);
            if (transferProgress != null)
            {
                transferProgress(this, e);
            }
        }

        private unsafe void OnTransferRequested(IntPtr objectId)
        {
            EventHandler<TransferRequestEventArgs> transferRequest = this.TransferRequest;
            // The object id is read as a null-terminated UTF-16 string, so it must point to valid
            // terminated memory for the length of this call.
            TransferRequestEventArgs e = new TransferRequestEventArgs(new string((char*)objectId.ToPointer()));
            if (transferRequest != null)
            {
                transferRequest(this, e);
            }
        }

        IntPtr pDevice;
        string eventRegistrationCookie;
        /// <summary>
        /// Static and detached from any instance; call it once, on the thread that initialised COM,
        /// after all devices are released.
        /// </summary>
        public static void UnInitializeCom() 
        {
            NativeMethods.CoUninitialize();
        }
    }
}
