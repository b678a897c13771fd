/*
 * Serves websocket history-record requests by parsing their JSON and calling HistoryRecordsDao.
 * Each result is wrapped in a WebsocketResponse tagged "QueryHistory" or "DeleteHistory". A null
 * request or any exception produces an error response, with the exception's message where there is
 * one.
 */
using BmsApplication.Dao;
using BmsApplication.Model;
using BmsApplication.Util;
using Dapper;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace BmsApplication.Service
{
    public class SqliteService
    {
        // 日志记录器
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(SqliteService));

        public WebsocketResponse<PageResponse<HistoryRecordsModel>> LoadHistoryRecords(string req)
        {
            string msg = "";
            PageResponse<HistoryRecordsModel> histories = new PageResponse<HistoryRecordsModel>();

            try // 根据提供的时间范围、起始页码和每页大小，从数据库中查询指定数量的记录，并将查询结果封装成 JSON 格式的响应返回
            {
                // Input such as the JSON literal null deserializes to null and is answered with an
                // error instead of a query.
                WebsocketRequest wsReq = JsonConvert.DeserializeObject<WebsocketRequest>(req);
                if (wsReq == null)
                {
                    return WebsocketResponse<PageResponse<HistoryRecordsModel>>.Error(histories, "QueryHistory", "入参为空");
                }
                //根据条件查询数据库
                var recordsList = HistoryRecordsDao.GetInstance().QueryList(wsReq.StartTime, wsReq.EndTime, wsReq.Page, wsReq.Size);
                histories.Content = recordsList;
                // Total counts every record in the time range without paging, so the client can
                // work out the page count beside the current page.
                histories.Total = HistoryRecordsDao.GetInstance().Count(wsReq.StartTime, wsReq.EndTime);
                return WebsocketResponse<PageResponse<HistoryRecordsModel>>.Success(histories, "QueryHistory");
            } catch (Exception e)
            {
                logger.Error(e);
                msg = e.Message;
            }
            // Reached only after an exception; Content may still hold a page that was fetched
            // before a failure in Count.
            return WebsocketResponse<PageResponse<HistoryRecordsModel>>.Error(histories, "QueryHistory", msg);
        }

        public WebsocketResponse<string> DeleteHistoryRecords(string req)
        {
            string msg = "";
            try
            {
                WebsocketRequest wsReq = JsonConvert.DeserializeObject<WebsocketRequest>(req);
                if (wsReq == null)
                {
                    // The error text here stays empty because msg is only set after an exception.
                    return WebsocketResponse<string>.Error("request is null", "DeleteHistory", msg);
                }
                //根据条件删除数据库
                HistoryRecordsDao.GetInstance().Delete(wsReq.StartTime, wsReq.EndTime);
                return WebsocketResponse<string>.Success("delete success", "DeleteHistory");
            }
            catch (Exception e)
            {
                logger.Error(e);
                msg = e.Message;
            }
            return WebsocketResponse<string>.Error("delete failed", "DeleteHistory", msg);
        }
    }
}
