/*
 * Holds the process return code that the form copies into Environment.ExitCode.
 */
namespace JalbeLio
{
    class Module1
    {
        public static int iRetVal;
    }
}
