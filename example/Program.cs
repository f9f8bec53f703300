// Does the host's part: hands WpdApi a camera (the stand-in from stubs/), sends it release stages
// and handles the camera as a person would, so that its events fire.
using System;
using PortableDeviceApiLib;
using WpdApi;
using static PortableDeviceApiLib.PortableDeviceConstants;

// The CameraAccess constructor registers itself with Advise, so every later RaiseEvent reaches its
// OnEvent. Handlers must be attached before those events to be printed.
PortableDevice camera = new PortableDevice();
CameraAccess access = new CameraAccess(camera);
access.SettingChange += (sender, e) => Console.WriteLine("SettingChange");
access.LensChange += (sender, e) => Console.WriteLine("LensChange");
access.TransferRequest += (sender, e) => Console.WriteLine("TransferRequest: {0}", e.ObjectId);
access.TransferProgress += (sender, e) => Console.WriteLine("TransferProgress: {0}%", e.ProgressPercentage);
access.DeviceRemoved += (sender, e) => Console.WriteLine("DeviceRemoved");

// Release returns the camera's PTP response code, shown in hex: 0x2001 when the stage was carried
// out.
Console.WriteLine("Release(3): 0x{0:X}", access.Release(3));
Console.WriteLine("Release(): 0x{0:X}", access.Release());
access.AEStart();
access.AutoFocusPush();
access.AutoFocusRelease();
access.KeepCameraActive();
Console.WriteLine("stages carried out: {0}", string.Join(" ", camera.ReleaseStages));

camera.RaiseEvent(WPD_EVENT_OBJECT_UPDATED);
camera.RaiseEvent(WPD_EVENT_DEVICE_CAPABILITIES_UPDATED);
camera.RaiseEvent(WPD_EVENT_OBJECT_TRANSFER_REQUESTED, WPD_OBJECT_ID, "o1");
camera.RaiseEvent(WPD_EVENT_OBJECT_TRANSFER_REQUESTED, WPD_OBJECT_ID, "o2");
// OnEvent checks for the progress parameter before the event id, so these two lines print
// TransferProgress (40, then 100) and not TransferRequest.
camera.RaiseEvent(WPD_EVENT_OBJECT_TRANSFER_REQUESTED, WPD_EVENT_PARAMETER_OPERATION_PROGRESS, 40u);
camera.RaiseEvent(WPD_EVENT_OBJECT_TRANSFER_REQUESTED, WPD_EVENT_PARAMETER_OPERATION_PROGRESS, 100u);
camera.RaiseEvent(WPD_EVENT_DEVICE_REMOVED);
// With the camera removed, this is expected to print 0x80004003 (E_POINTER) and to add no stage.
Console.WriteLine("Release(1) after removal: 0x{0:X}", access.Release(1));

CameraAccess.UnInitializeCom();
