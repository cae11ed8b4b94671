/*
 * Turns failed HTTP replies into ResponseModel objects that callers can handle like any other
 * reply. ExceptionResponse parses the body. When a general or application error came with only a
 * top-level message, it copies that message into Errors, so the error list is the one place to
 * look. ExceptionResponseForNoContent builds a new model carrying a localised record-not-found
 * error.
 */
using AlteRix.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Net;
using Newtonsoft.Json.Serialization;

namespace AlteRix.Services
{
    public static class HttpResponseMessageExtension
    {
        public static async Task<ResponseModel> ExceptionResponse(this HttpResponseMessage httpResponseMessage)
        {
            string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
            // Newtonsoft returns null for an empty body or the JSON literal null, and that null is
            // passed on to the caller.
            var exceptionResponse = JsonConvert.DeserializeObject<ResponseModel>(responseContent);
            if (exceptionResponse != null)
            {
                //Convert error message with list of errors to fit in our common list

                if ((exceptionResponse.ResultType == "GeneralError" || exceptionResponse.ResultType== "ApplicationError") && exceptionResponse.Errors.Count <= 0 && !string.IsNullOrEmpty(exceptionResponse.Message))
                {
                    // Example: {ResultType: "GeneralError", Message: "Timeout", Errors: []} gains
                    // one error with Code "GeneralError" and Message "Timeout". The Count check
                    // needs Errors to have been deserialized as a list.
                    exceptionResponse.Errors.Add(new ErrorsModel { Code = exceptionResponse.ResultType, Message = exceptionResponse.Message });
                }
            }
            return exceptionResponse;
        }

        public static ResponseModel ExceptionResponseForNoContent(this HttpResponseMessage httpResponseMessage)
        {
            ResponseModel exceptionResponse = new ResponseModel();
            if (exceptionResponse != null)
            {
                // Code is the enum name "NoContent", not the number 204.
                exceptionResponse.Errors = new List<ErrorsModel> { new ErrorsModel { Code = HttpStatusCode.NoContent.ToString(), Message = DisplayStrings.Common.RecordNotExist.Localised() } };
            }
            return exceptionResponse;
        }

    }
}
