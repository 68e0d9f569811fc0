/*
 * Defines the contract a MonoBehaviour-based request dispatcher fills in: typed sends that build a
 * GalvovelReturnObject result, raw sends that return an HttpResponse, each in a blocking and a
 * callback form, plus a helper that runs work and then a follow-up action.
 */
using System;
using System.Runtime.CompilerServices;
using GALVOVEL;
using GALVOVEL.LitJson;
using Messages;
using ResponseModels;
using UnityEngine;
using UnityEngine.Networking;

namespace RequestBase
{
    internal abstract class RequestDispatcherBase : MonoBehaviour
    {
        internal abstract void SendRequestAsync<T>(ApiRequest message, Galvovel.GalvovelCallback<T> callback, bool isDebugLog = true)
            where T : GalvovelReturnObject,new();

        internal abstract T SendRequest<T>(ApiRequest message, bool isDebugLog = true)
            where T : GalvovelReturnObject, new();

        internal abstract void SendRequestWithoutBroAsync(ApiRequest message, bool isHeaderContains, Galvovel.NonGalvovelCallback callback);
        internal abstract HttpResponse SendRequestWithoutBro(ApiRequest message, bool isHeaderContains);

        internal abstract void SendTask(Action asyncAction, Action afterAction);
    }
}
