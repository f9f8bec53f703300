using System;

namespace WpdApi
{
    /// <summary>
    /// Carries the id of the object that the camera asks the PC to transfer.
    /// </summary>
    public class TransferRequestEventArgs : EventArgs
    {
        public TransferRequestEventArgs(string objectId)
        {
            this.ObjectId = objectId;
        }

        /// <summary>
        /// The WPD object id of the object to transfer.
        /// </summary>
        public string ObjectId { get; }
    }
}
