/*
 * Holds a single public static string naming the SYSTEM account.
 */
using backup.util;
using NLog;
using System;
using System.IO.Pipes;
using System.Security.Principal;

namespace backup.service
{
    class ServerConfig
    {
        public static String SERVICE_USER_NAME = "SYSTEM";
    }
}
