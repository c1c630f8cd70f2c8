/*
 * Declares two enums: Format, the value kinds an OptionMapping carries, and Faults, a list of
 * fault conditions.
 */
namespace PRILAVIO
{
    using System.Runtime.CompilerServices;

    public enum Format
    {
        /// <summary>
        /// UNKNOWN is 0, the default of an unset Format field; reordering members renumbers every
        /// member after the move.
        /// </summary>
        UNKNOWN,
        BOOL,
        NUM_HEX,
        NUM_UINT,
        NUM_INT,
        LIST_BOOL,
        LIST_HEX,
        LIST_UINT,
        LIST_INT,
        ASCII_STRING,
        UTF8_STRING,
        IPV4,
        BITMASK,
        STRUCT
    }

    public enum Faults
    {
        /// <summary>
        /// Faults members also number from 0 in declared order.
        /// </summary>
        INTERCONNECTION_FAULT,
        BATTERY_INEFFICIENT,
        BATTERY_LOW,
        BATTERY_SHORT,
        BATTERY_MISSING,
        PSU_OVERLOAD,
        PSU_OVERHEATING,
        PSU_MISSING,
        MAINS_FAULT,
        GND_FAULT,
        PROGRAMMING_FAULT,
        PSTN_TROUBLE,
        SIM_ERROR,
        CREDIT_LOW_FAULT,
        GSM_TROUBLE,
        MOBILE_DATA_TROUBLE,
        SUPERVISION_FAULT
    }
}
