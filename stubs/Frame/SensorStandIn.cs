// Stand-in for the MWC25M radar distance sensor itself (the device on the J1939 CAN bus that the frame's
// CAN channel reaches): its J1939 NAME, an object dictionary answering SDO upload / download with live
// distance, velocity, signal quality and echoes, range checks from the CAN value list and factory reset.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FenviRa;

namespace FrameStandIn
{
    public class MWC25MSensor
    {
        /// <summary>One object of the dictionary: a stored value, or a live value computed on each read.</summary>
        private class Entry
        {
            public byte[] Data = new byte[0];
            public int Size;               // bytes of a number; 0 for a text
            public bool Writable;
            public Func<byte[]> Live;
            public byte[] Factory = new byte[0];
        }
        private class Limits
        {
            public string Default, Min, Max;
        }

        public const string CDEVICENAME = "MWC25M-L2M-B16-V15";
        private readonly object m_Lock = new object();
        private readonly Dictionary<Tuple<ushort, byte>, Entry> m_Objects = new Dictionary<Tuple<ushort, byte>, Entry>();
        private readonly Dictionary<Tuple<ushort, byte>, Limits> m_Limits = new Dictionary<Tuple<ushort, byte>, Limits>();
        private readonly Stopwatch m_Clock = Stopwatch.StartNew();
        private readonly Random m_Random = new Random();
        private readonly uint m_StartMinutes = 12345;

        /// <summary>The sensor with the data shipped next to the DTM.</summary>
        public MWC25MSensor() : this(DtmFolder)
        {
        }
        public MWC25MSensor(string datapath)
        {
            var d = new Dictionary<string, string>
            {
                { "ArbitraryAddressCapable", "1" }, { "IndustryGroup", "0" }, { "VehicleSystemInstance", "0" }, { "VehicleSystem", "0" },
                { "Function", "128" }, { "FunctionInstance", "0" }, { "ECUInstance", "0" }, { "VendorId", "677" }, { "ProductCode", "25" },
                { "RevisionNumber", "1" }, { "RangeMin", "300" }, { "RangeMax", "25000" }, { "NodeId", "16" }, { "CanValueList", CDEVICENAME + ".csv" }
            };
            ReadDeviceList(Path.Combine(datapath, "DeviceList.xml"), d);
            Func<string, byte> b = k => (byte)N(d[k]);
            VendorId = (uint)N(d["VendorId"]);
            ProductCode = (uint)N(d["ProductCode"]);
            RevisionNumber = (uint)N(d["RevisionNumber"]);
            RangeMin = (int)N(d["RangeMin"]);
            RangeMax = (int)N(d["RangeMax"]);
            NodeId = b("NodeId");
            Address = new CanJ1939AddressInfo(b("ArbitraryAddressCapable"), b("IndustryGroup"), b("VehicleSystemInstance"), b("VehicleSystem"),
                b("Function"), b("FunctionInstance"), b("ECUInstance"), (ushort)VendorId, 0);
            ReadValueList(Path.Combine(datapath, d["CanValueList"]));

            Text(0x5008, 0, DeviceName, false);
            Text(0x5009, 0, "HW 1.0", false);
            Text(0x500A, 0, "FW 1.2.0", false);
            Number(0x5018, 1, 4, VendorId, false);
            Number(0x5018, 2, 4, ProductCode, false);
            Number(0x5018, 3, 4, RevisionNumber, false);
            Number(0x5018, 4, 4, SerialNumber, false);
            Number(0x1018, 1, 4, VendorId, false);
            Number(0x1018, 2, 4, ProductCode, false);
            Number(0x1018, 3, 4, RevisionNumber, false);
            Number(0x5800, 1, 3, 0xFF00, true);
            Live(0x2000, 1, () => Bytes(Distance(), 2));
            Live(0x2000, 2, () => Bytes(Velocity(), 2));
            Live(0x2000, 3, () => new[] { SignalQuality(Distance()) });
            Live(0x2001, 0, () => Bytes(m_StartMinutes + (long)m_Clock.Elapsed.TotalMinutes, 4));
            Text(0x2010, 1, "Example Sensors", false);
            Text(0x2010, 3, "25-0001", false);
            Text(0x2010, 4, "MWC25M", false);
            Text(0x2010, 5, SerialNumber.ToString(CultureInfo.InvariantCulture), false);
            Text(0x2010, 6, "", true);
            Text(0x2010, 7, "", true);
            Text(0x2010, 8, "", true);
            Number(0x4000, 1, 1, 0, true);
            Number(0x4000, 2, 2, 1, true);
            Number(0x4000, 3, 1, 0, true);
            Number(0x4000, 4, 1, 0, true);
            Number(0x4000, 6, 2, 0, true);
            Number(0x4000, 7, 2, 0, true);
            Number(0x4000, 8, 2, 0, true);
            Number(0x4000, 9, 2, 8000, true);
            Number(0x4001, 1, 1, 0, true);
            Live(0x4100, 31, Echoes);
            Number(0x5011, 1, 1, 0, true);
            ResetToFactory();
        }

        /// <summary>
        /// The folder of the DTM assembly, where its device list and CAN value list lie (the original
        /// one, also when the host runs a shadow copy of the assembly, as test hosts do).
        /// </summary>
        public static string DtmFolder
        {
            get { return Path.GetDirectoryName(new Uri(typeof(SELBERO.PF.MWC25M.Dtm.DtmMain).Assembly.CodeBase).LocalPath); }
        }

        public CanJ1939AddressInfo Address { get; private set; }
        public string DeviceName { get { return CDEVICENAME; } }
        public uint VendorId { get; private set; }
        public uint ProductCode { get; private set; }
        public uint RevisionNumber { get; private set; }
        public uint SerialNumber { get { return 1234567; } }
        public byte NodeId { get; private set; }
        public int RangeMin { get; private set; }
        public int RangeMax { get; private set; }
        /// <summary>When set, a factory reset is refused (to test the failure path).</summary>
        public bool RefuseReset { get; set; }
        /// <summary>Every read and write, for a log.</summary>
        public event Action<string> Accessed;

        /// <summary>A connect reaches this sensor only with its own J1939 NAME.</summary>
        public bool Accepts(CanJ1939AddressInfo address)
        {
            return address != null && Address.IsEqual(address);
        }

        public bool Read(ushort index, byte sub, out byte[] data, out string error)
        {
            data = null;
            lock (m_Lock)
            {
                Entry e;
                if (!m_Objects.TryGetValue(Key(index, sub), out e))
                {
                    error = "Object " + Name(index, sub) + " does not exist";
                }
                else
                {
                    data = e.Live != null ? e.Live() : (byte[])e.Data.Clone();
                    error = "";
                }
            }
            Accessed?.Invoke("Read " + Name(index, sub) + (data != null ? " = " + Hex(data) : ": " + error));
            return data != null;
        }

        public bool Write(ushort index, byte sub, byte[] data, out string error)
        {
            lock (m_Lock)
            {
                error = CheckWrite(index, sub, data ?? new byte[0]);
                if (error == "")
                {
                    Entry e = m_Objects[Key(index, sub)];
                    if (index == 0x5011 && sub == 1)
                    {
                        if (data[0] == 1)
                        {
                            ResetToFactory();
                        }
                    }
                    else
                    {
                        e.Data = (byte[])data.Clone();
                    }
                }
            }
            Accessed?.Invoke("Write " + Name(index, sub) + " = " + Hex(data) + (error != "" ? ": " + error : ""));
            return error == "";
        }

        /// <summary>The value of a number object (for a look at the device's state).</summary>
        public long GetNumber(ushort index, byte sub)
        {
            byte[] data;
            string error;
            return Read(index, sub, out data, out error) ? Number(data) : -1;
        }
        public string GetText(ushort index, byte sub)
        {
            byte[] data;
            string error;
            return Read(index, sub, out data, out error) ? Encoding.UTF8.GetString(data) : null;
        }

        private string CheckWrite(ushort index, byte sub, byte[] data)
        {
            Entry e;
            if (!m_Objects.TryGetValue(Key(index, sub), out e))
            {
                return "Object " + Name(index, sub) + " does not exist";
            }
            if (!e.Writable)
            {
                return "Object " + Name(index, sub) + " is read-only";
            }
            if (e.Size > 0 && data.Length != e.Size)
            {
                return "Object " + Name(index, sub) + " takes " + e.Size + " bytes, not " + data.Length;
            }
            Limits l;
            if (e.Size > 0 && m_Limits.TryGetValue(Key(index, sub), out l) && l.Min != "" && l.Max != "")
            {
                long value = Number(data);
                if (value < N(l.Min) || value > N(l.Max))
                {
                    return "Value " + value + " of object " + Name(index, sub) + " is out of range (" + l.Min + ".." + l.Max + ")";
                }
            }
            if (index == 0x5011 && sub == 1 && data[0] == 1 && RefuseReset)
            {
                return "Factory reset refused by the device";
            }
            return "";
        }

        /// <summary>Writable objects go back to the defaults of the CAN value list (else their first value).</summary>
        private void ResetToFactory()
        {
            foreach (KeyValuePair<Tuple<ushort, byte>, Entry> o in m_Objects)
            {
                Entry e = o.Value;
                if (!e.Writable)
                {
                    continue;
                }
                Limits l;
                if (m_Limits.TryGetValue(o.Key, out l))
                {
                    e.Data = e.Size > 0 ? (l.Default != "" ? Bytes(N(l.Default), e.Size) : (byte[])e.Factory.Clone()) : Encoding.UTF8.GetBytes(l.Default);
                }
                else
                {
                    e.Data = (byte[])e.Factory.Clone();
                }
            }
        }

        #region Live values
        private double Seconds { get { return m_Clock.Elapsed.TotalSeconds; } }
        private double Center { get { return (RangeMin + RangeMax) / 2.0; } }
        private double Swing { get { return (RangeMax - RangeMin) * 0.35; } }
        private const double CPERIOD = 60.0;

        /// <summary>A slow back and forth movement inside the range, with a little noise (mm).</summary>
        private int Distance()
        {
            double d = Center + Swing * Math.Sin(2 * Math.PI * Seconds / CPERIOD) + (m_Random.NextDouble() - 0.5) * 10;
            return (int)Math.Round(Math.Max(RangeMin, Math.Min(RangeMax, d)));
        }
        /// <summary>The derivative of the movement (mm/s).</summary>
        private int Velocity()
        {
            return (int)Math.Round(Swing * 2 * Math.PI / CPERIOD * Math.Cos(2 * Math.PI * Seconds / CPERIOD));
        }
        /// <summary>0 (poor) .. 3 (good): the farther the target, the weaker the echo.</summary>
        private byte SignalQuality(int distance)
        {
            double part = (distance - RangeMin) / (double)Math.Max(1, RangeMax - RangeMin);
            return (byte)(part < 0.25 ? 3 : part < 0.5 ? 2 : part < 0.8 ? 1 : 0);
        }
        /// <summary>2 to 4 echoes: the target and weaker reflections behind it.</summary>
        private byte[] Echoes()
        {
            int distance = Distance();
            int count = 2 + m_Random.Next(3);
            var data = new List<byte> { (byte)count };
            for (int i = 0; i < count; i++)
            {
                int d = Math.Min(0xFFFE, distance + i * 1500 + (i > 0 ? m_Random.Next(-20, 21) : 0));
                int v = i == 0 ? Velocity() : 0;
                int a = Math.Max(5, 220 - i * 60 + m_Random.Next(-8, 9));
                data.AddRange(Bytes(d, 2));
                data.AddRange(Bytes(v, 2));
                data.Add((byte)a);
            }
            return data.ToArray();
        }
        #endregion

        #region Building and helpers
        private void Text(ushort index, byte sub, string value, bool writable)
        {
            byte[] data = Encoding.UTF8.GetBytes(value);
            m_Objects[Key(index, sub)] = new Entry { Data = data, Factory = data, Writable = writable };
        }
        private void Number(ushort index, byte sub, int size, long value, bool writable)
        {
            byte[] data = Bytes(value, size);
            m_Objects[Key(index, sub)] = new Entry { Data = data, Factory = data, Size = size, Writable = writable };
        }
        private void Live(ushort index, byte sub, Func<byte[]> value)
        {
            m_Objects[Key(index, sub)] = new Entry { Live = value };
        }

        private static void ReadDeviceList(string file, Dictionary<string, string> values)
        {
            if (!File.Exists(file))
            {
                return;
            }
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(file);
            var device = doc.SelectSingleNode("//Device[@Name='" + CDEVICENAME + "']") as XmlElement;
            foreach (string key in new List<string>(values.Keys))
            {
                if (device != null && device.HasAttribute(key))
                {
                    values[key] = device.GetAttribute(key);
                }
            }
        }
        /// <summary>Index;Subindex;Default;Min;Max with a decimal index.</summary>
        private void ReadValueList(string file)
        {
            if (!File.Exists(file))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split(';');
                ushort index;
                byte sub;
                if (f.Length >= 5 && ushort.TryParse(f[0].Trim(), out index) && byte.TryParse(f[1].Trim(), out sub))
                {
                    m_Limits[Key(index, sub)] = new Limits { Default = f[2].Trim(), Min = f[3].Trim(), Max = f[4].Trim() };
                }
            }
        }

        private static Tuple<ushort, byte> Key(ushort index, byte sub) { return Tuple.Create(index, sub); }
        private static string Name(ushort index, byte sub) { return "0x" + index.ToString("X4") + "/" + sub; }
        private static long N(string text)
        {
            long value;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
        /// <summary>Little-endian, as on the CAN bus.</summary>
        public static byte[] Bytes(long value, int size)
        {
            var data = new byte[size];
            for (int i = 0; i < size; i++)
            {
                data[i] = (byte)(value >> (8 * i));
            }
            return data;
        }
        public static long Number(byte[] data)
        {
            long value = 0;
            for (int i = data.Length - 1; i >= 0; i--)
            {
                value = (value << 8) | data[i];
            }
            return value;
        }
        private static string Hex(byte[] data)
        {
            return data == null ? "" : BitConverter.ToString(data);
        }
        #endregion
    }
}
