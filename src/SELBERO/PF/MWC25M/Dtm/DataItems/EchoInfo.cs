/*
 * Parses a pipe-separated echo list into EchoInfo records and writes it back in the same layout.
 * The layout is a count, then distance, velocity and amplitude for each echo. EchoInfoCalc starts
 * from one EchoInfo and gathers the amplitude range and a reading count over later readings of the
 * same echo.
 */
using SELBERO.DTM.General;
using System.Collections.Generic;
using System.Text;

namespace SELBERO.PF.MWC25M.Dtm.DataItems
{
    public class EchoArray
    {
        public readonly List<EchoInfo> EchoList;

        /// <summary>
        /// Input such as "2|10|1.5|0.3|20|2|0.4|" gives two echoes. data must not be null, because
        /// Split is called on it directly.
        /// </summary>
        public EchoArray(string data)
        {
            string[] items = data.Split('|');
            EchoList = new List<EchoInfo>();

            if (items.Length >= 1)
            {
                int pos = 0;
                int count = 0;

                count = ToolFunctions.ToInt(items[pos++]);

                for (int i = 0; i < count; i++)
                {
                    // An echo is added only if all three of its fields exist, so i = 1 needs at
                    // least 7 items. Once fields run out, no later echo qualifies either, so
                    // EchoList can hold fewer entries than count.
                    if (items.Length >= 1 + (i + 1) * 3)
                    {
                        EchoList.Add(new EchoInfo(items, pos));
                        pos += 3;
                    }
                }
            }
        }

        /// <summary>
        /// The output ends with a trailing "|". Split turns that into an empty last item, which the
        /// constructor's length checks ignore, so the text reads back to the same list.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(EchoList.Count.ToString());
            sb.Append("|");

            foreach (EchoInfo info in EchoList)
            {
                sb.Append(info.Distance.ToString());
                sb.Append("|");
                sb.Append(info.Velocity.ToString());
                sb.Append("|");
                sb.Append(info.Amplitude.ToString());
                sb.Append("|");
            }

            return sb.ToString();
        }
    }

    public class EchoInfo
    {
        public int Distance;
        public float Amplitude;
        public float Velocity;

        /// <summary>
        /// Reads three items from pos in the order distance, velocity, amplitude. The caller must
        /// make sure pos + 2 is inside items.
        /// </summary>
        public EchoInfo(string[] items, int pos)
        {
            Distance = ToolFunctions.ToInt(items[pos++]);
            Velocity = ToolFunctions.ToFloat(items[pos++]);
            Amplitude = ToolFunctions.ToFloat(items[pos++]);
        }

        public EchoInfo(EchoInfo info)
        {
            Distance = info.Distance;
            Velocity = info.Velocity;
            Amplitude = info.Amplitude;
        }
    }

    /// <summary>
    /// Distance stays as it was in the first reading, while Amplitude and Velocity always follow
    /// the latest reading added.
    /// </summary>
    public class EchoInfoCalc : EchoInfo
    {
        public float MaxAmplitude;
        public float MinAmplitude;
        public int EchoInfoCount;

        public EchoInfoCalc(EchoInfo info)
              : base(info)
        {
            MaxAmplitude = Amplitude;
            MinAmplitude = Amplitude;
            EchoInfoCount = 1;
        }

        /// <summary>
        /// Example: start with amplitude 5, then add 7 (max becomes 7), then add 3 (min becomes 3).
        /// The count is then 3 and Amplitude is 3. MinAmplitude never exceeds MaxAmplitude, so a
        /// value above the max cannot also be below the min, and the else branch loses nothing.
        /// </summary>
        public void AddEchoInfo(EchoInfo echoinfo)
        {
            EchoInfoCount++;
            if (echoinfo.Amplitude > MaxAmplitude)
                MaxAmplitude = echoinfo.Amplitude;
            else if (echoinfo.Amplitude < MinAmplitude)
                MinAmplitude = echoinfo.Amplitude;

            Amplitude = echoinfo.Amplitude;
            Velocity = echoinfo.Velocity;
        }
    }
}
