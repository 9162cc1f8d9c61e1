using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace TalvaRel.IO
{
    /// <summary>
    /// Provides access to information on a drive.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public sealed class DriveInfo : ISerializable
    {
        /// <summary>
        /// Every instance member forwards to this wrapped System.IO.DriveInfo; this class keeps no
        /// other state.
        /// </summary>
        private System.IO.DriveInfo driveInfo;
        /// <summary>
        /// Retrieves the drive names of all logical drives on a computer.
        /// </summary>
        public static System.IO.DriveInfo[] GetDrives()
        {
            return System.IO.DriveInfo.GetDrives();
        }

        /// <summary>
        /// Retrieves the drive names of all logical drives on a computer.
        /// </summary>
        /// <param name="driveType">Type of the drive.</param>
        public static System.IO.DriveInfo[] GetDrives(System.IO.DriveType driveType)
        {
            // Drives are filtered in enumeration order; an empty array is returned when none
            // match.
            List<System.IO.DriveInfo> driveInfos = new List<System.IO.DriveInfo>();
            System.IO.DriveInfo[] allDrives = GetDrives();
            for (int i = 0; i < allDrives.Length; i++)
            {
                if (allDrives[i].DriveType == driveType)
                {
                    driveInfos.Add(allDrives[i]);
                }
            }
            return driveInfos.ToArray();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DriveInfo"/> class.
        /// </summary>
        /// <param name="driveName">Name of the drive.</param>
        public DriveInfo(string driveName)
        {
            // Name validation and its exceptions come from System.IO.DriveInfo; an invalid drive
            // name throws here.
            this.driveInfo = new System.IO.DriveInfo(driveName);
        }
        /// <summary>
        /// Gets the amount of available free space on a drive, in bytes.
        /// </summary>
        /// <value>
        /// The available free space.
        /// </value>
        public long AvailableFreeSpace
        {
            get
            {
                // This value reflects the current user's quota, so it can be smaller than
                // TotalFreeSpace.
                return this.driveInfo.AvailableFreeSpace;
            }
        }
        /// <summary>
        /// Gets the name of the file system, such as NTFS or FAT32.
        /// </summary>
        /// <value>
        /// The drive format.
        /// </value>
        public string DriveFormat
        {
            get
            {
                // Like the space and label members, this throws when the drive is not ready, for
                // example an empty removable drive; check IsReady first.
                return this.driveInfo.DriveFormat;
            }
        }

        /// <summary>
        /// Gets a value that indicates the drive type.
        /// </summary>
        /// <value>
        /// The type of the drive.
        /// </value>
        public System.IO.DriveType DriveType
        {
            get
            {
                return this.driveInfo.DriveType;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether a drive is ready.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ready; otherwise, <c>false</c>.
        /// </value>
        public bool IsReady
        {
            get
            {
                // This is the only drive query that does not need a ready drive, so it is the one
                // to test before the others.
                return this.driveInfo.IsReady;
            }
        }

        /// <summary>
        /// Gets the name of a drive, such as C:\.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                return this.driveInfo.Name;
            }
        }

        /// <summary>
        /// Gets the root directory of a drive.
        /// </summary>
        /// <value>
        /// The root directory.
        /// </value>
        public System.IO.DirectoryInfo RootDirectory
        {
            get
            {
                return this.driveInfo.RootDirectory;
            }
        }

        /// <summary>
        /// Gets the total amount of free space available on a drive, in bytes.
        /// </summary>
        /// <value>
        /// The total free space.
        /// </value>
        public long TotalFreeSpace
        {
            get
            {
                return this.driveInfo.TotalFreeSpace;
            }
        }

        /// <summary>
        /// Gets the total size of storage space on a drive, in bytes.
        /// </summary>
        /// <value>
        /// The total size.
        /// </value>
        public long TotalSize
        {
            get
            {
                return this.driveInfo.TotalSize;
            }
        }

        /// <summary>
        /// Gets or sets a value that represent the volume label of a drive.
        /// </summary>
        /// <value>
        /// The volume label.
        /// </value>
        public string VolumeLabel
        {
            get
            {
                return this.driveInfo.VolumeLabel;
            }
            // Setting the label writes to the actual volume and can fail on read-only or network
            // drives.
            set
            {
                this.driveInfo.VolumeLabel = value;
            }
        }

        /// <summary>
        /// Sets the <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with the data of the wrapped drive.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" />
        /// that receives the serialized object data.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" />
        /// that contains contextual information about the source or destination.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ((ISerializable)this.driveInfo).GetObjectData(info, context);
        }

        /// <summary>
        /// Returns a string representation of the drive.
        /// </summary>
        public override string ToString()
        {
            // The text comes from the wrapped drive, normally its name such as "C:\".
            return this.driveInfo.ToString();
        }
    }
}
