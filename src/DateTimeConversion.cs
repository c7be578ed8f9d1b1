using System;

namespace Event_File_Reader_9_2
{
    static class DateTimeConversion
    {
        private const int FatStartYear = 1980;
        /// <summary>
        /// Converts the Timestamp string of the EventRecords into a String HH:mm:ss:fff
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        internal static string ConvertTime(uint timestamp, bool includeMs, bool isInMs = false)
        {
            string timeString;
            uint milli;
            if (isInMs)
            {
                milli = timestamp;
            }
            else
            {
                milli = timestamp / 16;     // moved from here because timestamp is now separate; see reference manual for further explanation
            }
            uint seconds = milli / 1000;
            uint minutes = seconds / 60;
            uint hours = minutes / 60;

            uint millisec = milli % 1000;
            uint seconds_r = seconds % 60;
            uint minutes_r = minutes % 60;
            uint hours_r = hours;
            string stringFracSec = Convert.ToString(millisec);

            // string length has to be 3 (i.e. 1 = "001")
            stringFracSec = stringFracSec.PadLeft(3, '0');

            string stringSec = Convert.ToString(seconds_r);

            // string length has to be 2 (i.e. 01 = "01")
            stringSec = stringSec.PadLeft(2, '0');
            string stringMin = Convert.ToString(minutes_r);

            // string length has to be 2 (i.e. 1 = "01")
            stringMin = stringMin.PadLeft(2, '0');
            string stringHour = Convert.ToString(hours_r);

            // string length has to be 2 (i.e. 1 = "01")
            stringHour = stringHour.PadLeft(2, '0');
            timeString = stringHour + ":" + stringMin + ":" + stringSec;

            if (includeMs == true)
            {
                timeString = timeString + ":" + stringFracSec;
            }           
            return timeString;
        }

        internal static string ConvertDate(uint fatDate)
        {
            // The year field has no mask, so any bits above the 16-bit date would add to the year.
            // A year field of 20 gives 2000.
            uint year_t = (fatDate >> 9);
            /* FAT specification: These data type(Bits pos.) are shifted right and masked to give the real value: 
            struct FAT_Date 
            { 
                uint16_t day : 5; 
                uint16_t month : 4; 
                uint16_t year : 7; 
            };
            */
            uint year = year_t + FatStartYear;
            string year_string = Convert.ToString(year);

            // Shifting left 23 then right 28 keeps only bits 5 to 8, the month. Shifting left 27
            // then right 27 keeps bits 0 to 4, the day.
            uint month_t = fatDate << 23;
            month_t = month_t >> 28;
            string month = Convert.ToString(month_t);

            uint day_t = fatDate << 27;
            day_t = day_t >> 27;
            string day = Convert.ToString(day_t);

            day = day.PadLeft(2, '0');
            month = month.PadLeft(2, '0');
            return day + "/" + month + "/" + year_string;
        }
    }
}
