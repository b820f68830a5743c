using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;

namespace SELBERO.PF.MWC25M.Dtm.DataItems
{
    /// <summary>
    /// Starts logging the live records (time, distance, velocity, signal quality) into the log
    /// file, filtered by the log mode: 0 every record, 1 one record per time interval (s),
    /// 3 when the distance leaves the tolerance, 4 when it crosses the limit in the trigger's
    /// direction. Modes 1, 3 and 4 show the before / after counts: such a trigger also writes the
    /// Before records that came before it and the After records that follow it. Going offline
    /// ends logging.
    /// </summary>
    class DataItemLogStart : DataItem<int>
    {
        private DtmBo m_Bo;
        private StreamWriter m_Writer;
        private readonly Queue<string[]> m_Before = new Queue<string[]>();
        private int m_AfterLeft;
        private DateTime m_Start;
        private DateTime m_LastTrigger;
        private float? m_Reference;
        private float? m_LastDistance;
        private bool m_LimitDone;

        public DataItemLogStart(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
        }

        private int Setting(VAR var) { return m_Bo.GetDataItem<int>(var).Value; }
        private float SettingFloat(VAR var) { return m_Bo.GetDataItem<float>(var).Value; }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            string filename = m_Bo.GetDataItem<string>(VAR.VarLogFilename).Value;
            if (string.IsNullOrEmpty(filename))
            {
                m_Bo.ErrorMessage(m_Bo.GetLangStringMsg(VAR.MsgLogStartError.ToString(), ""));
                return;
            }
            if (File.Exists(filename))
            {
                m_Bo.ErrorMessage(m_Bo.GetLangStringMsg(VAR.MsgLogFileExists.ToString(), filename));
                return;
            }
            try
            {
                m_Writer = new StreamWriter(filename);
                m_Writer.WriteLine("Time;Distance;Velocity;Signal quality");
                m_Writer.Flush();
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException))
                {
                    throw;
                }
                m_Writer = null;
                m_Bo.ErrorMessage(m_Bo.GetLangStringMsg(VAR.MsgLogWriteError.ToString(), ex.Message));
                return;
            }
            m_Before.Clear();
            m_AfterLeft = 0;
            m_Start = DateTime.Now;
            m_LastTrigger = DateTime.MinValue;
            m_Reference = null;
            m_LastDistance = null;
            m_LimitDone = false;
            m_Bo.GetDataItem(VAR.VarTrendData).OnlineItemChanged += OnRecord;
            m_Bo.GetDataItem<int>(VAR.VarLogActive).Value = 1;
        }

        public override void OnCommunicationReleased()
        {
            base.OnCommunicationReleased();
            if (m_Writer != null)
            {
                Stop();
            }
        }

        public void Stop()
        {
            m_Bo.GetDataItem(VAR.VarTrendData).OnlineItemChanged -= OnRecord;
            if (m_Writer != null)
            {
                m_Writer.Dispose();
            }
            m_Writer = null;
            m_Bo.GetDataItem<int>(VAR.VarLogActive).Value = 0;
        }

        /// <summary>Takes a live record "yyyy/MM/dd HH:mm:ss.fff|d|v|q".</summary>
        private void OnRecord(DataItem item)
        {
            string[] record = (item.ValueObjectOnline as string ?? "").Split('|');
            DateTime time;
            float distance;
            if (record.Length < 4 || !DateTime.TryParseExact(record[0], "yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
                || !float.TryParse(record[1], NumberStyles.Float, CultureInfo.InvariantCulture, out distance))
            {
                return;
            }
            bool log;
            switch (Setting(VAR.VarLogMode))
            {
                case 1:
                    bool due = (time - m_LastTrigger).TotalSeconds >= Setting(VAR.VarLogTimeInterval);
                    if (due)
                    {
                        m_LastTrigger = time;
                    }
                    log = Triggered(due);
                    break;
                case 3:
                    log = Triggered(OutOfTolerance(distance));
                    break;
                case 4:
                    log = Triggered(CrossesLimit(distance));
                    break;
                default:
                    log = true;
                    break;
            }
            m_LastDistance = distance;
            try
            {
                if (log)
                {
                    while (m_Before.Count > 0)
                    {
                        Write(m_Before.Dequeue());
                    }
                    Write(record);
                    m_Reference = Setting(VAR.VarLogToleranceMode) == 0 || m_Reference == null ? distance : m_Reference;
                }
                else
                {
                    m_Before.Enqueue(record);
                    while (m_Before.Count > Math.Max(0, Setting(VAR.VarLogBefore)))
                    {
                        m_Before.Dequeue();
                    }
                }
                m_Writer.Flush();
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is ObjectDisposedException || ex is NullReferenceException))
                {
                    throw;
                }
                Stop();
                m_Bo.ErrorMessage(m_Bo.GetLangStringMsg(VAR.MsgLogWriteError.ToString(), ex.Message));
            }
        }

        /// <summary>A trigger logs, and so do the After records that follow it.</summary>
        private bool Triggered(bool trigger)
        {
            if (trigger)
            {
                m_AfterLeft = Math.Max(0, Setting(VAR.VarLogAfter));
                return true;
            }
            if (m_AfterLeft > 0)
            {
                m_AfterLeft--;
                return true;
            }
            return false;
        }

        /// <summary>Tolerance in mm (unit 0) or in % of the reference (unit 1); the first record sets the reference.</summary>
        private bool OutOfTolerance(float distance)
        {
            if (m_Reference == null)
            {
                return true;
            }
            float tolerance = SettingFloat(VAR.VarLogToleranceValue);
            if (Setting(VAR.VarLogToleranceUnit) == 1)
            {
                tolerance = Math.Abs(m_Reference.Value) * tolerance / 100;
            }
            return Math.Abs(distance - m_Reference.Value) > tolerance;
        }

        /// <summary>Trigger 0 rising, 1 falling; limit mode 0 triggers once, 1 at every crossing.</summary>
        private bool CrossesLimit(float distance)
        {
            float limit = SettingFloat(VAR.VarLogLimitValue);
            bool rising = Setting(VAR.VarLogLimitTrigger) == 0;
            bool crossed = m_LastDistance != null && (rising ? m_LastDistance < limit && distance >= limit : m_LastDistance > limit && distance <= limit);
            if (!crossed || (m_LimitDone && Setting(VAR.VarLogLimitMode) == 0))
            {
                return false;
            }
            m_LimitDone = true;
            return true;
        }

        /// <summary>Time stamp as date and time (date mode 0) or as seconds since the start (1).</summary>
        private void Write(string[] record)
        {
            string time = record[0];
            if (Setting(VAR.VarLogDateMode) == 1)
            {
                time = (DateTime.ParseExact(record[0], "yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture) - m_Start).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture);
            }
            m_Writer.WriteLine(time + ";" + record[1] + ";" + record[2] + ";" + record[3]);
        }
    }

    class DataItemLogStop : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemLogStop(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            ((DataItemLogStart)m_Bo.GetDataItem(VAR.ButtonLogStart)).Stop();
        }
    }
}
