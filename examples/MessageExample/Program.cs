/*
 * Loads the message list once, then prints the message that the arguments select, or the list's
 * message for any exception thrown along the way.
 */
using System;
using System.Collections.Generic;
using AdDataDrivenMessaging;

namespace MessageExample
{
    /// <summary>
    /// Prints the text of the message that the command line names: class name [message name [number]].
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Loaded outside the try so the catch can reuse it.
            List<sys_Messages> messageList = AdMessageList.GetMessageList(null, null, null);
            try
            {
                // Missing arguments stay null.
                string className = args.Length > 0 ? args[0] : null;
                string messageName = args.Length > 1 ? args[1] : null;
                int? messageNumber = null;
                // A non-numeric third argument makes int.Parse throw, which the catch reports.
                if (args.Length > 2)
                    messageNumber = int.Parse(args[2]);

                Console.WriteLine(AdMessageList.GetMessage(messageList, className, messageName, messageNumber));
            }
            catch (Exception ex)
            {
                Console.WriteLine(AdMessageList.GetMessage(messageList, ex));
            }
        }
    }
}
