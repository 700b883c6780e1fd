/*
 * Permission names that the authorization attribute joins into its Roles string, so renaming a
 * member changes the role that is required.
 */
namespace Flash.NorvoLio.Client.Permissions
{
    public enum NorvoLioPermission
    {
        /// <summary>
        /// Numbering starts at 1, so no member has the value 0.
        /// </summary>
        CSW_USER_LOGIN = 1,

        CSW_PLATE_EXPERIMENTSCHEDULE,

        CSW_INSTRUMENT_CREATESUPPORTPACKAGE,

        CSW_PLATE_ALL_RUN,

        QIACUITY_PLATE_CREATE,

        QIACUITY_PLATE_ALL_EDITDATA,

        QIACUITY_PLATE_ALL_READ,

        CSW_INSTRUMENT_MAINTENANCE,

        CSW_INSTRUMENT_CHANGESUITEURL,

        CSW_INSTRUMENT_SERVICEMAINTENANCE,

        CSW_PLATE_OWNED_RUN,

        QIACUITY_PLATE_OWNED_EDITDATA,

        QIACUITY_PLATE_OWNED_READ,
        CswLogin,
        ControlSport,
        ControlDiskDrive,
        ReadInstrumentInformation,
        Flash_Common_AdminFunctions,
        Flash_Common_LimitedAdminFunctions,
        ManagementWorklistWrite
    }
}
