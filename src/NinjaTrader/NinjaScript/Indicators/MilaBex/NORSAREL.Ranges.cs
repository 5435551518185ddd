#region Using declarations
using System;
#endregion

namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
    public partial class NORSAREL : NinjaTrader.Gui.NinjaScript.IndicatorRenderBase
    {
        // New York (RTH, Asia-Start), Tokio (Asia-Ende), deutsche Zeit (Europa-Range).
        // Windows ids first, IANA ids on Linux.
        private void InitializeTimeZones()
        {
            etZone = FindTimeZone("Eastern Standard Time", "America/New_York");
            easternTimeZone = etZone;
            jstZone = FindTimeZone("Tokyo Standard Time", "Asia/Tokyo");
            europeTimeZone = FindTimeZone("W. Europe Standard Time", "Europe/Berlin");
        }

        private static TimeZoneInfo FindTimeZone(string windowsId, string ianaId)
        {
            try { return TimeZoneInfo.FindSystemTimeZoneById(windowsId); }
            catch (TimeZoneNotFoundException) { }
            catch (InvalidTimeZoneException) { }
            return TimeZoneInfo.FindSystemTimeZoneById(ianaId);
        }

        // Wall clock time in one zone to the same instant in another. A time in the
        // spring-forward gap counts one hour later; an ambiguous one as standard time.
        private static DateTime ConvertZoneTime(DateTime wall, TimeZoneInfo from, TimeZoneInfo to)
        {
            wall = DateTime.SpecifyKind(wall, DateTimeKind.Unspecified);
            if (from.IsInvalidTime(wall)) wall = wall.AddHours(1);
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(wall, from, to), DateTimeKind.Unspecified);
        }

        // First window whose start lies in the session [SessionBegin, SessionEnd). The start is
        // startTime's time of day in startZone, the end the next endTime time of day in endZone
        // after it. Both are returned in NinjaTrader time (TimeZoneInfo.Local).
        private static bool FindWindow(SessionData session, TimeZoneInfo startZone, DateTime startTime,
            TimeZoneInfo endZone, DateTime endTime, out DateTime start, out DateTime end)
        {
            // Zone dates differ from local dates by up to two days.
            for (DateTime d = session.SessionBegin.Date.AddDays(-2); d <= session.SessionEnd.Date.AddDays(2); d = d.AddDays(1))
            {
                DateTime wall = d + startTime.TimeOfDay;
                start = ConvertZoneTime(wall, startZone, TimeZoneInfo.Local);
                if (start < session.SessionBegin || start >= session.SessionEnd)
                    continue;
                DateTime there = ConvertZoneTime(wall, startZone, endZone);
                DateTime endWall = there.Date + endTime.TimeOfDay;
                if (endWall <= there) endWall = endWall.AddDays(1);
                end = ConvertZoneTime(endWall, endZone, TimeZoneInfo.Local);
                return true;
            }
            start = end = DateTime.MinValue;
            return false;
        }

        // RTH, Range-Fenster und Vortagsreferenzen der neuen Session.
        private void InitRanges(SessionData session)
        {
            DateTime start, end;
            // HasRth: the session holds an RTH open. RthOpenTime/RthEndTime = RTH
            // open/end, RthOpenPeriod = the open's period.
            session.HasRth = FindWindow(session, etZone, RthStartEt, etZone, RthEndEt, out start, out end);
            if (session.HasRth)
            {
                session.RthOpenTime = start;
                session.RthEndTime = end;
                session.RthOpenPeriod = (int)((start - session.SessionBegin).TotalMinutes / PeriodMinutes);
                session.EndsAfterRth = session.SessionEnd > end;
                // RTH-Teilprofil, Perioden ab RTH-Open.
                session.RthProfile = new SessionData();
                session.RthProfile.SessionBegin = start;
                session.RthProfile.SessionEnd = end;
                session.RthProfile.SessionDate = session.SessionDate;
                session.RthProfile.SessionKey = session.SessionKey;
                // Open Range: OpenRangeMinutes from the RTH open.
                session.HasOpenRange = ShowOpenRange;
                session.OpenRangeStart = start;
                session.OpenRangeEnd = start.AddMinutes(OpenRangeMinutes);
            }
            // Asia: AsiaStartEt (New York) to AsiaEndJst (Tokyo).
            session.HasAsiaRange = ShowAsiaRange && FindWindow(session, etZone, AsiaStartEt, jstZone, AsiaEndJst, out start, out end);
            if (session.HasAsiaRange)
            {
                session.AsiaRangeStart = start;
                session.AsiaRangeEnd = end;
            }
            // Europa: EuropeStart–EuropeEnd, deutsche Zeit.
            session.HasEuropeRange = ShowEuropeRange && FindWindow(session, europeTimeZone, EuropeStart, europeTimeZone, EuropeEnd, out start, out end);
            if (session.HasEuropeRange)
            {
                session.EuropeRangeStart = start;
                session.EuropeRangeEnd = end;
            }

            // Vortag: High/Low der Session, RTH-High/-Low und RTH-VAH/-VAL (ComputeRthLevels).
            SessionRecord prior = FindPreviousSession();
            if (prior == null || prior.Profile == null)
                return;
            session.PriorHigh = prior.Profile.MaxPrice;
            session.PriorLow = prior.Profile.MinPrice;
            SessionData rth = prior.Profile.RthProfile;
            if (rth != null && rth.MaxPrice != double.MinValue)
            {
                session.PriorRthHigh = rth.MaxPrice;
                session.PriorRthLow = rth.MinPrice;
                session.PriorRthVah = prior.Profile.RthVah;
                session.PriorRthVal = prior.Profile.RthVal;
            }
        }

        // Range-Werte je Minutenbar der laufenden Session. A bar is in a window when its open
        // time barTime is in [start, end); a range is complete once a bar closes at or after
        // its end and it has prices.
        private void UpdateRangeStats(SessionData session, SessionRecord day, DateTime barTime, DateTime localTime, double high, double low, double close)
        {
            bool done = false;
            if (session.HasRth)
            {
                bool inRth = barTime >= session.RthOpenTime && barTime < session.RthEndTime;
                // Open = Eröffnung des ersten Bars ab RTH-Open.
                if (inRth && double.IsNaN(session.RthOpenPrice))
                    session.RthOpenPrice = barOpen;
                if (inRth && session.RthProfile != null)
                    UpdateSessionProfile(session.RthProfile, barTime, localTime, high, low, close);
                DateTime ibEnd = GetPeriodStart(session, session.RthOpenPeriod + IbPeriods);
                TrackRange(session.RthOpenTime, ibEnd, barTime, localTime, high, low, ref session.IbHigh, ref session.IbLow, ref session.IsIbComplete);
            }
            // HasOvernightRange: an overnight bar, open before the RTH open, has been taken.
            if (session.HasRth && barTime < session.RthOpenTime)
                session.HasOvernightRange = true;
            if (session.HasOvernightRange)
                TrackRange(session.SessionBegin, session.RthOpenTime, barTime, localTime, high, low, ref session.OvernightHigh, ref session.OvernightLow, ref done);
            if (session.HasAsiaRange)
                TrackRange(session.AsiaRangeStart, session.AsiaRangeEnd, barTime, localTime, high, low, ref session.AsiaHigh, ref session.AsiaLow, ref session.IsAsiaComplete);
            if (session.HasEuropeRange)
                TrackRange(session.EuropeRangeStart, session.EuropeRangeEnd, barTime, localTime, high, low, ref session.EuropeHigh, ref session.EuropeLow, ref session.IsEuropeComplete);
            if (session.HasOpenRange)
                TrackRange(session.OpenRangeStart, session.OpenRangeEnd, barTime, localTime, high, low, ref session.OpenRangeHigh, ref session.OpenRangeLow, ref session.IsOpenRangeComplete);
        }

        private static void TrackRange(DateTime start, DateTime end, DateTime barTime, DateTime localTime, double high, double low, ref double max, ref double min, ref bool complete)
        {
            if (barTime >= start && barTime < end)
            {
                max = Math.Max(max, high);
                min = Math.Min(min, low);
            }
            if (localTime >= end && max != double.MinValue)
                complete = true;
        }
    }
}
