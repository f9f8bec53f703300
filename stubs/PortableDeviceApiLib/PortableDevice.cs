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
    /// The camera, as WPD has opened it.
    /// </summary>
    public class PortableDevice
    {
        /// <summary>
        /// The release stages the camera carried out, in order.
        /// </summary>
        public List<uint> ReleaseStages = new List<uint>();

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
