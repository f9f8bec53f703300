// Does the host's part: hands WpdApi a camera (the stand-in from stubs/) and sends it release stages.
using System;
using PortableDeviceApiLib;
using WpdApi;

PortableDevice camera = new PortableDevice();
CameraAccess access = new CameraAccess(camera);

Console.WriteLine("Release(3): 0x{0:X}", access.Release(3));
Console.WriteLine("Release(): 0x{0:X}", access.Release());
access.AEStart();
access.AutoFocusPush();
access.AutoFocusRelease();
access.KeepCameraActive();
Console.WriteLine("stages carried out: {0}", string.Join(" ", camera.ReleaseStages));

CameraAccess.UnInitializeCom();
