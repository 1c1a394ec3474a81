using System;
using System.Linq;

namespace Velrovik.Utility.ExceptionBase
{
    /// <summary>
    /// class describing ExceptionProtocol class. It'll log
    /// information about exception in each level.
    /// </summary>
    public class ExceptionProtocol
    {
       
        /// <summary>
        /// the private constructor will prench every try to use an implicit new behind.
        /// </summary>
        private ExceptionProtocol()
        {
           
        }

        /// <summary>
        /// the public constructor will initialize the class with it's needed memebers
        /// </summary>
        /// <param name="exception">the exception to use.</param>
        public ExceptionProtocol(Exception exception)
        {
            //memorize
            internException = exception;
        }

        // this is the event and the mechanism needed for it when
        // the client wants to read all the into of the exception.
        public event Action<string> ExceptionMessage;

        /// <summary>
        /// the internal Exception variable used inside the class.
        /// </summary>
        private Exception internException { get; set; }

        /// <summary>
        /// The reading methode will start reading from the exception to read.
        /// </summary>
        public void Read()
        {
            if (internException != null)
            {
                doRead(internException);
            }
            else
            {
                //no exception was specified
                ExceptionMessage?.Invoke(string.Format("no exception specified for the protocol"));
            }
        }

        /// <summary>
        /// do the read itself.
        /// </summary>
        /// <param name="ex">which exception to read.</param>
        private void doRead(Exception ex)
        {
            if (ex != null)
            {
                string exceptionDescription = string.Empty;
                exceptionDescription += string.Format("Exception detail -> {0}" +
                    "\n\tStack: {1}\n\tSource: {2}\n<-",
                ex.Message, ex.StackTrace != null ? ex.StackTrace : " empty StackTrace",
                    ex.Source != null ? ex.Source : "empty Source");

                //ok do read additional data ...
                if (ex.Data != null)
                {
                    foreach (System.Collections.DictionaryEntry s in ex.Data)
                    {
                        exceptionDescription += string.Format("\nException data -> Key: {0}\n\tValue: {1}\n<-",
                            s.Key, s.Value);
                    }
                }

                //hand the description over to the subscribers
                ExceptionMessage?.Invoke(exceptionDescription);

                //inner exception will always inlcude the 'outher' exception
                if (ex.InnerException != null)
                {
                    doRead(ex.InnerException);
                }
            }

        }
    }
}
