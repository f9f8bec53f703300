// Stand-in for the Windows Portable Devices (WPD) COM API and for the camera behind it: neither
// WPD, COM nor a camera exists here. It keeps only the members that WpdApi, its example and its
// tests call; the camera carries out the PTP release operation and raises the events a person
// causes by handling it.
using System;
using System.Collections.Generic;

namespace PortableDeviceApiLib
{
    /// <summary>
    /// A WPD property key: a format id and a property id within it.
    /// </summary>
    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    /// <summary>
    /// The WPD property keys and event ids used, with their real values.
    /// </summary>
    public static class PortableDeviceConstants
    {
        static Guid WPD_MTP_EXT = new Guid("4D545058-1A2E-4106-A357-771E0819FC56");
        static Guid WPD_EVENT_PARAMETERS = new Guid("15AB1953-F817-4FEF-A921-5676E838F6E0");

        public static _tagpropertykey WPD_PROPERTY_MTP_EXT_OPERATION_CODE = new _tagpropertykey { fmtid = WPD_MTP_EXT, pid = 1001 };
        public static _tagpropertykey WPD_PROPERTY_MTP_EXT_OPERATION_PARAMS = new _tagpropertykey { fmtid = WPD_MTP_EXT, pid = 1002 };
        public static _tagpropertykey WPD_PROPERTY_MTP_EXT_RESPONSE_CODE = new _tagpropertykey { fmtid = WPD_MTP_EXT, pid = 1003 };
        public static _tagpropertykey WPD_EVENT_PARAMETER_EVENT_ID = new _tagpropertykey { fmtid = WPD_EVENT_PARAMETERS, pid = 3 };
        public static _tagpropertykey WPD_EVENT_PARAMETER_OPERATION_PROGRESS = new _tagpropertykey { fmtid = WPD_EVENT_PARAMETERS, pid = 5 };
        public static _tagpropertykey WPD_OBJECT_ID = new _tagpropertykey { fmtid = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C"), pid = 2 };

        public static Guid WPD_EVENT_OBJECT_UPDATED = new Guid("1445A759-2E01-485D-9F27-FF07DAE697AB");
        public static Guid WPD_EVENT_DEVICE_CAPABILITIES_UPDATED = new Guid("36885AA1-CD54-4DAA-B3D0-AFB3E03F5999");
        public static Guid WPD_EVENT_OBJECT_TRANSFER_REQUESTED = new Guid("8D16A0A1-F2C6-41DA-8F19-5E53721ADBF2");
        public static Guid WPD_EVENT_DEVICE_REMOVED = new Guid("E4CBCA1B-6918-48B9-85EE-02BE7C850AF9");
    }

    /// <summary>
    /// A bag of property values, each under its property key.
    /// </summary>
    public class PortableDeviceValues
    {
        Dictionary<_tagpropertykey, object> values = new Dictionary<_tagpropertykey, object>();

        public int SetValue(ref _tagpropertykey key, object value)
        {
            this.values[key] = value;
            return 0;
        }

        /// <summary>
        /// Returns 0x80070490 (element not found) when the key is absent.
        /// </summary>
        public int GetValue(ref _tagpropertykey key, out object value)
        {
            return this.values.TryGetValue(key, out value) ? 0 : unchecked((int)0x80070490);
        }
    }

    /// <summary>
    /// Receives the camera's events.
    /// </summary>
    public interface IPortableDeviceEventCallback
    {
        int OnEvent(PortableDeviceValues pEventParameters);
    }

    /// <summary>
    /// The camera, as WPD has opened it.
    /// </summary>
    public class PortableDevice
    {
        /// <summary>
        /// The release stages the camera carried out, in order.
        /// </summary>
        public List<uint> ReleaseStages = new List<uint>();

        List<IPortableDeviceEventCallback> callbacks = new List<IPortableDeviceEventCallback>();

        /// <summary>
        /// Registers a callback for the camera's events.
        /// </summary>
        public int Advise(uint dwFlags, IPortableDeviceEventCallback pCallback, PortableDeviceValues pParameters, out string ppszCookie)
        {
            this.callbacks.Add(pCallback);
            ppszCookie = Guid.NewGuid().ToString("B");
            return 0;
        }

        /// <summary>
        /// What a person does with the camera: it sends the event, with one parameter where given,
        /// to every registered callback.
        /// </summary>
        public void RaiseEvent(Guid eventId, _tagpropertykey? key = null, object value = null)
        {
            PortableDeviceValues parameters = new PortableDeviceValues();
            parameters.SetValue(ref PortableDeviceConstants.WPD_EVENT_PARAMETER_EVENT_ID, eventId);
            if (key.HasValue)
            {
                _tagpropertykey parameterKey = key.Value;
                parameters.SetValue(ref parameterKey, value);
            }
            foreach (IPortableDeviceEventCallback callback in this.callbacks)
            {
                callback.OnEvent(parameters);
            }
        }

        /// <summary>
        /// Carries out a PTP operation: 0x9004 (release) answers 0x2001 (OK), any other operation
        /// 0x2005 (Operation Not Supported).
        /// </summary>
        public int SendCommand(uint dwFlags, PortableDeviceValues pParameters, out PortableDeviceValues ppResults)
        {
            object operationCode;
            object operationParams;
            pParameters.GetValue(ref PortableDeviceConstants.WPD_PROPERTY_MTP_EXT_OPERATION_CODE, out operationCode);
            uint responseCode = 0x2005;
            if (Convert.ToUInt32(operationCode) == 0x9004)
            {
                pParameters.GetValue(ref PortableDeviceConstants.WPD_PROPERTY_MTP_EXT_OPERATION_PARAMS, out operationParams);
                this.ReleaseStages.Add(((uint[])operationParams)[0]);
                responseCode = 0x2001;
            }
            ppResults = new PortableDeviceValues();
            ppResults.SetValue(ref PortableDeviceConstants.WPD_PROPERTY_MTP_EXT_RESPONSE_CODE, responseCode);
            return 0;
        }
    }
}
