/*
 * Envelopes for websocket traffic. ReturnWebData carries code, message and data. WebsocketRequest
 * carries header bytes plus a time range and paging. WebsocketResponse<T> builds replies through
 * Success or Error, which set Result, code "200" or "400", the payload, the interface type and a
 * fixed Cid2 of "42".
 */
using System;

namespace BmsApplication.Model
{
    public class ReturnWebData
    {
        /// <summary>
        /// Result is set to true whatever code is passed; only the setter changes it.
        /// </summary>
        public ReturnWebData(String code, String msg, Object data)
        {
            this.code = code;
            this.msg= msg;
            this.data=data;
            this.Result=true;
        }

        public bool Result { get; set; }
        public String code { get; set; }
        public String msg { get; set; }
        public Object data { get; set; }
    }
    public class WebsocketRequest
    {
        public string Protocol { get; set; }
        public byte VER { get; set; }
        public byte ADR { get; set; }
        public byte CID1 { get; set; }
        public byte CID2 { get; set; }
        public String StartTime { get; set; }
        public String EndTime { get; set; }
        public int Page { get; set; }
        public int Size { get; set; }
    }
    public class WebsocketResponse<T>
    {
        public static WebsocketResponse<T> Success(T result, String interfaceType)
        {
            return new WebsocketResponse<T>
            {
                Result = true,
                code = "200",
                msg = "success",
                data = result,
                type = interfaceType,
                Cid2 = "42"
            };
        }
        /// <summary>
        /// Keeps the payload and puts the caller's text in msg. Cid2 is the same as in Success, so
        /// only Result, code and msg differ.
        /// </summary>
        public static WebsocketResponse<T> Error(T result, String interfaceType, String message)
        {
            return new WebsocketResponse<T>
            {
                Result = false,
                code = "400",
                msg = message,
                data = result,
                type = interfaceType,
                Cid2 = "42"
            };

        }
        /// <summary>
        /// Leaves every string null and Result false, so object initializers must set them.
        /// </summary>
        public WebsocketResponse() { }
        public bool Result { get; set; }
        public String Cid2 { get; set; }
        public String type { get; set; }
        public String code { get; set; }
        public String msg { get; set; }
        public T data { get; set; }
    }
}
