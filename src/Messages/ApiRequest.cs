/*
 * Holds one outgoing API request. The constructor fills the path, label and method from a
 * SessionKey and stamps a client date, and headers are collected in a dictionary. Signing happens
 * in two steps: SetSigning or SetSignatureV3 records the kind and payload, then ComputeSignature
 * writes the matching signature header from the path, method, payload and ClientDate.
 * RefreshHeaders renews the date and access token and signs again with the new values. SetError
 * records a failure on the same object.
 */
using GALVOVEL;
using App.Sessions;
using App.Signing;
using Auth;
using RequestHelpers;
using SignatureKinds;
using ApiRoutes;
using System;
using System.Collections.Generic;

namespace SignatureKinds
{
    /// <summary>
    /// Selects which signature ComputeSignature builds; None adds no header.
    /// </summary>
    internal enum RequestType
    {
        None,
        With,
        WithOut,
        Function,
        WithSignatureV3,
        WithGameAuthTokenSignatureV3
    }
}

namespace Messages
{
    internal class ApiRequest
    {
        internal string RequestPath;
        internal string Label;
        internal HttpMethod2 Method;
        internal Dictionary<string, string> Headers;
        internal string RawBody;
        internal DateTime CreatedAt;
        internal GalvovelReturnObject Error;
        internal string Signature;
        internal string ClientDate;
        internal RequestType SigningKind;
        internal string SigningPayload;
        internal byte[] BodyBytes;
        internal string SigningKey;

        public ApiRequest(SessionKey endpoint, object[] param = null)
        {
            Headers = new Dictionary<string, string>();
            RawBody = string.Empty;
            Error = null;
            Signature = string.Empty;
            ClientDate = RequestHelper.UtcTimestamp();
            SigningKind = RequestType.None;
            SigningPayload = string.Empty;
            BodyBytes = null;
            SigningKey = string.Empty;

            if (param != null)
            {
                // The resolved URL is used as a format string, so a URL like "table/{0}" with
                // param {"abc"} becomes the path "table/abc".
                RequestPath = string.Format(endpoint.ResolveUrl(), param);
            }
            else
            {
                RequestPath = endpoint.ResolveUrl();
            }

            Label = endpoint.Label;
            Method = endpoint.Method;
            CreatedAt = DateTime.Now;
        }

        public void SetHeader(string key, string value)
        {
            // These are prefix checks, so "signature_v3" also lands in Signature; both fields
            // mirror whatever header was set last, and ComputeSignature later reads ClientDate
            // from here.
            if (key.StartsWith("signature"))
            {
                Signature = value;
            }

            if (key.StartsWith("client_date"))
            {
                ClientDate = value;
            }

            if (Headers.ContainsKey(key))
            {
                Headers[key] = value;
            }
            else
            {
                Headers.Add(key, value);
            }
        }

        /// <summary>
        /// 응답에 대한 오류 설정하기
        /// </summary>
        public void SetError(int statusCode, string errorCode, string message)
        {
            Error = new GalvovelReturnObject()
            {
                ErrorCode = errorCode,
                Message = message,
                StatusCode = statusCode
            };
        }

        public void SetSigning(RequestType signingKind, string bodyParameter)
        {
            SigningKind = signingKind;
            SigningPayload = bodyParameter;

            ComputeSignature();
        }

        public void SetSignatureV3(string gameauth, string bodyParameter)
        {
            // SigningKey must be set before SetSigning runs, because SetSigning signs immediately
            // and the game-auth case reads SigningKey in place of RequestPath.
            SigningKey = gameauth;
            SetSigning(RequestType.WithGameAuthTokenSignatureV3, bodyParameter);
        }

        public void ComputeSignature()
        {
            switch (SigningKind)
            {
                case RequestType.None:
                    break;
                case RequestType.With:
                    SetHeader("signature", RequestSigner.BuildSignedQuery(RequestPath, Method, SigningPayload, ClientDate));
                    break;
                case RequestType.WithOut:
                    SetHeader("signature", RequestSigner.BuildSignature(RequestPath, Method, SigningPayload));
                    break;
                case RequestType.Function:
                    SetHeader("signature", RequestSigner.BuildAuthenticatedQuery(RequestPath, Method, SigningPayload, ClientDate));
                    break;
                case RequestType.WithSignatureV3:
                    // Both V3 kinds key the signature with the stored secret, so they throw until
                    // SetSecretKey has run.
                    SetHeader("signature_v3", RequestSigner.BuildKeyedQueryWithAction(RequestHelper.GetSecretKey(), Method, RequestPath, SigningPayload, ClientDate));
                    break;
                case RequestType.WithGameAuthTokenSignatureV3:
                    SetHeader("signature_v3", RequestSigner.BuildKeyedQueryWithAction(RequestHelper.GetSecretKey(), Method, SigningKey, SigningPayload, ClientDate));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("signatureType", SigningKind, null);
            }
        }

        public void RefreshHeaders()
        {
            // Only headers that are already present are renewed; the date is refreshed before
            // re-signing so that ComputeSignature uses the new ClientDate.
            if (Headers.ContainsKey("client_date"))
            {
                SetHeader("client_date", RequestHelper.UtcTimestamp());
            }

            if (Headers.ContainsKey("access_token"))
            {
                SetHeader("access_token", TokenStore.accessToken);
            }

            ComputeSignature();
        }
        
    }
}
