/*
 * Holds the options for scanning depth, regeneration and page scripts, and stores them in a small
 * binary file. Save writes a version number followed by fields in a fixed order, which Load reads
 * back under version 1; any other version throws InvalidDataException. Equality and hashing
 * compare option values only.
 */
using System.IO;

namespace ComicHTMLMaker2
{
    [System.Serializable]
    public struct ElementSetting
    {
        public int ReativeLevel;
        public bool UpdateForceFlag;
        public bool UpdateImageFlag;
        public bool LateFlag;
        public int LateLimit;
        public bool ScrollSaveFlag;
        public bool RunImmediate;
        public int NowDepth;

        public void Save(string path)
        {
            using (BinaryWriter w = new BinaryWriter(
                new FileStream(path, FileMode.Create)))
            {
                // Load reads the fields in exactly this order, so adding or reordering a field
                // needs a new version number and a matching case in Load.
                w.Write(1); // version
                w.Write(ReativeLevel);
                w.Write(UpdateForceFlag);
                w.Write(LateFlag);
                w.Write(LateLimit);
                w.Write(ScrollSaveFlag);
                w.Write(RunImmediate);
            }
        }

        public static ElementSetting Load(string path)
        {
            using (BinaryReader r = new BinaryReader(
                new FileStream(path, FileMode.Open)))
            {
                // Fields not read below keep their defaults: UpdateImageFlag is false and NowDepth
                // is 0.
                ElementSetting ret = new ElementSetting();
                int v = r.ReadInt32();
                switch (v)
                {
                    case 1:
                        ret.ReativeLevel = r.ReadInt32();
                        ret.UpdateForceFlag = r.ReadBoolean();
                        ret.LateFlag = r.ReadBoolean();
                        ret.LateLimit = r.ReadInt32();
                        ret.ScrollSaveFlag = r.ReadBoolean();
                        ret.RunImmediate = r.ReadBoolean();
                        break;

                    default:
                        throw new System.IO.InvalidDataException();
                }
                return ret;
            }
        }

        public override int GetHashCode()
        {
            // Each flag sets its own bit from 0x10000 upward, and the two integers are added on
            // top. Settings that differ only in a flag therefore usually hash differently.
            // NowDepth is left out, as it is in Equals.
            int value = 0;
            if (UpdateForceFlag) value |= 0x00010000;
            if (UpdateImageFlag) value |= 0x00020000;
            if (LateFlag) value |= 0x00040000;
            if (ScrollSaveFlag) value |= 0x00080000;
            if (RunImmediate) value |= 0x00100000;
            value += ReativeLevel.GetHashCode() + LateLimit.GetHashCode();
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj is ElementSetting) && this.Equals((ElementSetting)obj);
        }
        public bool Equals(ElementSetting p)
        {
            // NowDepth is not compared, so a child's copy with a raised depth still equals its
            // parent's setting.
            return this.ReativeLevel == p.ReativeLevel
                && this.UpdateForceFlag == p.UpdateForceFlag
                && this.UpdateImageFlag == p.UpdateImageFlag
                && this.LateFlag == p.LateFlag
                && this.LateLimit == p.LateLimit
                && this.ScrollSaveFlag == p.ScrollSaveFlag
                && this.RunImmediate == p.RunImmediate;
        }
        public static bool operator ==(ElementSetting s1, ElementSetting s2)
        {
            return (s1).Equals(s2);
        }
        public static bool operator !=(ElementSetting s1, ElementSetting s2)
        {
            return !(s1).Equals(s2);
        }
    }
}
