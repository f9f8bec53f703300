/*
 * Checks CameraAccess against a PortableDevice it is handed. Release calls must reach the camera
 * as the expected stage numbers. Each camera event must raise its matching event with the
 * CameraAccess as sender. Removal must cut off later commands, and module uninitialization
 * handlers are expected to run newest first.
 */
using System.Collections.Generic;
using System.Reflection;
using CrtImplementationDetails;
using PortableDeviceApiLib;
using Xunit;
using static PortableDeviceApiLib.PortableDeviceConstants;

namespace WpdApi.Tests
{
    public class CameraAccessTests
    {
        [Fact]
        public void ReleaseStagesReachTheCamera()
        {
            PortableDevice camera = new PortableDevice();
            CameraAccess access = new CameraAccess(camera);

            Assert.Equal(0x2001, access.Release(3));
            Assert.Equal(0x2001, access.Release());
            access.AEStart();
            access.AutoFocusPush();
            access.AutoFocusRelease();
            access.KeepCameraActive();

            // ReleaseStages keeps only the first parameter of each command, in order: 3 and 0 come
            // from the two Release calls, then 1, 1, 2 and 14 from the four named calls.
            Assert.Equal(new uint[] { 3, 0, 1, 1, 2, 14 }, camera.ReleaseStages);
        }

        [Fact]
        public void CameraEventsRaiseTheirEvents()
        {
            PortableDevice camera = new PortableDevice();
            CameraAccess access = new CameraAccess(camera);
            List<string> fired = new List<string>();
            access.SettingChange += (sender, e) => fired.Add(sender == access ? "settings" : "wrong sender");
            access.LensChange += (sender, e) => fired.Add(sender == access ? "lens" : "wrong sender");
            access.TransferRequest += (sender, e) => fired.Add(sender == access ? "request " + e.ObjectId : "wrong sender");
            access.TransferProgress += (sender, e) => fired.Add(sender == access ? "progress " + e.ProgressPercentage : "wrong sender");

            // An unknown event id with no progress parameter matches no branch of OnEvent, so it
            // must add nothing to fired.
            camera.RaiseEvent(System.Guid.NewGuid());
            camera.RaiseEvent(WPD_EVENT_OBJECT_UPDATED);
            camera.RaiseEvent(WPD_EVENT_DEVICE_CAPABILITIES_UPDATED);
            camera.RaiseEvent(WPD_EVENT_OBJECT_TRANSFER_REQUESTED, WPD_OBJECT_ID, "o1");
            // OnEvent checks for the progress parameter before the event id, so this
            // transfer-request event must yield "progress 40" rather than a request.
            camera.RaiseEvent(WPD_EVENT_OBJECT_TRANSFER_REQUESTED, WPD_EVENT_PARAMETER_OPERATION_PROGRESS, 40u);

            Assert.Equal(new[] { "settings", "lens", "request o1", "progress 40" }, fired);
        }

        [Fact]
        public void RemovedCameraIsCutOff()
        {
            PortableDevice camera = new PortableDevice();
            CameraAccess access = new CameraAccess(camera);
            bool removed = false;
            access.DeviceRemoved += (sender, e) => removed = sender == access;

            camera.RaiseEvent(WPD_EVENT_DEVICE_REMOVED);

            Assert.True(removed);
            // With no camera handle, Release returns E_POINTER before building any command, so
            // ReleaseStages stays empty.
            Assert.Equal(unchecked((int)0x80004003), access.Release(1));
            Assert.Empty(camera.ReleaseStages);
        }

        [Fact]
        public void UnInitializeComReachesTheComLibrary()
        {
            // Passes when the call returns without throwing; nothing else is asserted.
            CameraAccess.UnInitializeCom();
        }

        [Fact]
        public void ModuleUninitializerRunsHandlersNewestFirst()
        {
            List<int> ran = new List<int>();
            ModuleUninitializer._ModuleUninitializer.AddHandler((s, e) => ran.Add(1));
            ModuleUninitializer._ModuleUninitializer.AddHandler((s, e) => ran.Add(2));

            // SingletonDomainUnload is non-public, so it is found by reflection and invoked with a
            // null sender and null arguments.
            typeof(ModuleUninitializer).GetMethod("SingletonDomainUnload", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(ModuleUninitializer._ModuleUninitializer, new object[] { null, null });

            Assert.Equal(new[] { 2, 1 }, ran);
        }
    }
}
