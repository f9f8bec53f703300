using System.Collections.Generic;
using System.Reflection;
using CrtImplementationDetails;
using PortableDeviceApiLib;
using Xunit;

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

            Assert.Equal(new uint[] { 3, 0, 1, 1, 2, 14 }, camera.ReleaseStages);
        }

        [Fact]
        public void UnInitializeComReachesTheComLibrary()
        {
            CameraAccess.UnInitializeCom();
        }

        [Fact]
        public void ModuleUninitializerRunsHandlersNewestFirst()
        {
            List<int> ran = new List<int>();
            ModuleUninitializer._ModuleUninitializer.AddHandler((s, e) => ran.Add(1));
            ModuleUninitializer._ModuleUninitializer.AddHandler((s, e) => ran.Add(2));

            typeof(ModuleUninitializer).GetMethod("SingletonDomainUnload", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(ModuleUninitializer._ModuleUninitializer, new object[] { null, null });

            Assert.Equal(new[] { 2, 1 }, ran);
        }
    }
}
