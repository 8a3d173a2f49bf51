/*
 * Static wrappers over native Windows calls. The service control manager functions create and
 * delete a Win32 service, and SQLConfigDataSource adds, changes or removes a system DSN for an
 * Access .mdb file. Each service method opens a manager handle, works on a service handle, closes
 * the handles it opened, and returns a success flag. The DSN methods build an attribute string of
 * null-terminated parts and return the native result directly.
 */
using System;
using System.Runtime.InteropServices;


namespace BrataNo
{
    public class ODBCHelper
    {
        #region Windows Service Functions

        [DllImport("advapi32.dll")]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);

        [DllImport("Advapi32.dll")]
        private static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
        int dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpPathName,
        string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);

        [DllImport("advapi32.dll")]
        private static extern void CloseServiceHandle(IntPtr SCHANDLE);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);

        [DllImport("advapi32.dll")]
        private static extern int DeleteService(IntPtr SVHANDLE);

        #endregion

        /// <summary>
        /// Installes a service
        /// </summary>
        /// <param name="servicePath"></param>
        /// <param name="serviceName"></param>
        /// <param name="svcDispName"></param>
        /// <returns></returns>
        public static bool InstallService(string servicePath, string serviceName, string svcDispName)
        {

            try
            {
                #region Constants declaration.

                const int scManagerAllAccess = 2;
                const int serviceAllAccess = 983551;
                const int serviceWin32OwnProcess = 16;
                const int serviceAutoStart = 2;
                const int serviceErrorNormal = 1;


                #endregion

                // Null machine and database names select the active service database on the local
                // machine.
                var scmHandle = OpenSCManager(null, null, scManagerAllAccess);

                if (scmHandle != IntPtr.Zero)
                {
                    // Registers an own-process service that starts automatically with normal error
                    // handling. No load order group, dependencies or account are given, and a null
                    // start name runs the service as LocalSystem.
                    IntPtr svcHandle = CreateService(scmHandle, serviceName, svcDispName,
                                                     serviceAllAccess, serviceWin32OwnProcess,
                                                     serviceAutoStart, serviceErrorNormal, servicePath,
                                                     null, 0, null, null, null);

                    if (svcHandle == IntPtr.Zero)
                    {
                        CloseServiceHandle(scmHandle);
                        CloseServiceHandle(svcHandle);
                        return false;
                    }
                    CloseServiceHandle(scmHandle);
                    CloseServiceHandle(svcHandle);
                    return true;
                }
                // When the manager handle is zero, the method returns false rather than throwing
                // an exception.
                return false;
           
            }
            catch (Exception ex)

            {
                throw ex; 
            }
        }


        /// <summary>
        /// UnInstalles the Service
        /// </summary>
        /// <param name="serviceName">Servicename to be removed</param>
        /// <returns>Bool</returns>
        public static bool UnInstallService(string serviceName)
        {
            const int genericAccessRightRequired = 0x40000000;
            var scmHandle = OpenSCManager(null, null, genericAccessRightRequired);

            if (scmHandle != IntPtr.Zero)
            {
                const int standardDeleteAccessRightR = 0x10000;

                // Opens the service only with the delete right held in standardDeleteAccessRightR.
                var svcHandle = OpenService(scmHandle, serviceName, standardDeleteAccessRightR);

                if (svcHandle != IntPtr.Zero)
                {
                    // DeleteService returns non-zero on success. The service is only marked for
                    // deletion and can remain until it stops and its handles are closed.
                    if (DeleteService(svcHandle) != 0)
                    {
                        CloseServiceHandle(scmHandle);
                        CloseServiceHandle(svcHandle);
                        return true;
                    }
                    CloseServiceHandle(scmHandle);
                    CloseServiceHandle(svcHandle);
                    return false;
                }
                // The service was not found or could not be opened, so only the manager handle
                // needs closing.
                CloseServiceHandle(scmHandle);
                return false;


            }
            return false;
        }

        /// <summary>
        /// Adds system-dsn
        /// </summary>
        /// <param name="DSName">Dsn name</param>
        /// <param name="DBPath">Location of mdb-file</param>
        /// <returns></returns>
        public static bool AddSystemDSN(string DSName, string DBPath)
        {
            const int ODBC_ADD_SYS_DSN = 4;    //Add ODBC SYSTEM DSN 
            const string driver = "Microsoft Access Driver (*.MDB)\0"; //Driver for access
            // Each key=value pair ends in a null character. The terminator the marshaller adds
            // after the last one forms the double null that ends the list, for example DSN=X,
            // empty Uid and pwd, then DBQ=path.
            string attributes = "DSN=" + DSName + "\0Uid=\0pwd=\0DBQ=" + DBPath + "\0"; //Attributes
            // A zero parent window means no dialog is shown. Failure comes back as false rather
            // than as an exception.
            return SQLConfigDataSource(IntPtr.Zero, ODBC_ADD_SYS_DSN, driver, attributes);
        }
        /// <summary>
        /// Edits system-dsn
        /// </summary>
        /// <param name="DSName">Dsn name</param>
        /// <param name="DBPath">Location of mdb-file</param>
        /// <returns></returns>
        public static bool EditSystemDSN(string DSName, string DBPath)
        {
            const int ODBC_CONFIG_SYS_DSN = 5;    //Modify System DSN
            const string driver = "Microsoft Access Driver (*.MDB)\0"; //Driver
            string attributes = "DSN=" + DSName + "\0Uid=\0pwd=\0DBQ=" + DBPath + "\0"; //Attributes
            // Uses the same attribute layout as AddSystemDSN, but this request changes the
            // database path of an existing DSN.
            return SQLConfigDataSource(IntPtr.Zero, ODBC_CONFIG_SYS_DSN, driver, attributes);
        }
        /// <summary>
        /// Deletes system-dsn
        /// </summary>
        /// <param name="DSName">Dsn name</param>
        /// <returns></returns>
        public static bool RemoveSystemDSN(string DSName)
        {
            const int ODBC_REMOVE_SYS_DSN = 6; //Remove ODBC SYSTEM DSN
            const string driver = "Microsoft Access Driver (*.MDB)\0"; //Driver
            // DBQ is left empty, because the DSN to remove is identified by its name.
            string attributes = "DSN=" + DSName + "\0Uid=\0pwd=\0DBQ=\0"; //Attributes
            return SQLConfigDataSource(IntPtr.Zero, ODBC_REMOVE_SYS_DSN, driver, attributes);
        }

        /// <summary>
        /// Declared with the default ANSI marshalling, so the driver and attribute strings are
        /// passed as ANSI text.
        /// </summary>
        [DllImport("ODBCCP32.dll")]
        private static extern bool SQLConfigDataSource
             (
         IntPtr parent,
         int request,
         string driver,
         string attributes
         );
    }

}
