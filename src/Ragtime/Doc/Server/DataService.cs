/*
 * Exposes the documentation server to clients as the Ragtime.Doc data service. Each method reads
 * its named parameters from the call, forwards them to Server.Default and sets the result.
 * DebyNothing is a security provider that permits every book and makes none editable.
 */
using System;

namespace Ragtime.Doc.Server;




[Ragtime.DataService.Service("Ragtime.Doc")]
static class DataService
{
    [Ragtime.DataService.Method("getAppInfo")] static void GetAppInfo(Ragtime.DataService.Call call) => call.SetResult(Server.Default.GetAppInfo(), false);
    [Ragtime.DataService.Method("fetchPage")] static void FetchPage(Ragtime.DataService.Call call) => call.SetResult(Server.Default.FetchPage(call.TryGetParam<string>("id"), call.TryGetParam<bool>("editorMode")), false);
    [Ragtime.DataService.Method("fetchPageInfo")] static void FetchPageInfo(Ragtime.DataService.Call call) => call.SetResult(Server.Default.FetchPageInfo(call.TryGetParam<string>("id")), false);
    [Ragtime.DataService.Method("fetchHierarchy")] static void FetchHierarchy(Ragtime.DataService.Call call) => call.SetResult(Server.Default.FetchHierarchy(call.TryGetParam<string>("id"), call.TryGetParam<bool>("editorMode")), false);
    [Ragtime.DataService.Method("fetchMainMenu")] static void FetchMainMenu(Ragtime.DataService.Call call) => call.SetResult(Server.Default.FetchMainMenu(call.TryGetParam<string[]>("books"), call.TryGetParam<bool>("editorMode")), false);
    /// <summary>
    /// Reads searchString, start and count with GetParam but books with TryGetParam, the same split
    /// the other methods use for optional values such as editorMode.
    /// </summary>
    [Ragtime.DataService.Method("search")] static void Search(Ragtime.DataService.Call call) => call.SetResult(Server.Default.Search(call.GetParam<string>("searchString"), call.TryGetParam<string[]>("books"), call.GetParam<int>("start"), call.GetParam<int>("count")), false);
    /// <summary>
    /// The attachment bytes are Base64-encoded so the result is a string.
    /// </summary>
    [Ragtime.DataService.Method("getAttachment")] static void GetAttachment(Ragtime.DataService.Call call) => call.SetResult(Convert.ToBase64String(Server.Default.GetAttachment(call.GetParam<string>("pageId"), call.GetParam<string>("name"), call.TryGetParam<bool>("editorMode"))), false);
}





public class DebyNothing : ISecurityProvider
{
    /// <summary>
    /// Accepts any token without checking it.
    /// </summary>
    public void Authenticate(string userToken)
    {
    }

    public bool IsBookPermitted(string bookId) => true;

    public bool IsBookEditable(string bookId) => false;
}
