/*
 * Holds a saved image's palette, source type, level, span, temperature extremes and version code
 * as plain properties, each reading and writing its own private field without checks.
 */
namespace IRMeterLibrary.IRObject
{
    public class IR_User_SaveData
    {
        /// <summary>
        /// userColor and userImageType are short and versionCode is int here, while
        /// IR_UserBasic_Struct stores UserColor and UserImageType as ushort and VersionCode as
        /// short, so copying between the two needs explicit casts.
        /// </summary>
        private short userColor;
        private short userImageType;
        private int userLevel;
        private int userSpan;
        private float maxTemp;
        private float minTemp;
        private int versionCode;

        public short UserColor
        {
            get { return userColor; }
            set { userColor = value; }
        }
        public short UserImageType
        {
            get { return userImageType; }
            set { userImageType = value; }
        }
        public int UserLevel
        {
            get { return userLevel; }
            set { userLevel = value; }
        }
        public int UserSpan
        {
            get { return userSpan; }
            set { userSpan = value; }
        }
        public float MaxTemp
        {
            get { return maxTemp; }
            set { maxTemp = value; }
        }
        public float MinTemp
        {
            get { return minTemp; }
            set { minTemp = value; }
        }
        public int VersionCode
        {
            get { return versionCode; }
            set { versionCode = value; }
        }	
    }
}
