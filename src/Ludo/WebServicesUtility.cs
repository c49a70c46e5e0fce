/*
 * Each helper wraps its data in a RequestParameters with the matching WebRequestMethod and hands
 * it to WebServices.instance, returning the APIDetails that call produces. The optional callback
 * is passed along to receive the ResponseData.
 */
using BestHTTP;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ludo
{
    public static class WebServicesUtility
    {
        public static APIDetails Send_Post_Request(this string m_requestData, WebRequestKey m_webRequestKey, Action<ResponseData> m_callBackMethod = null)
        {
            RequestParameters m_reqPara = new RequestParameters(m_webRequestKey, WebRequestMethod.Post, m_requestData, m_callBackMethod);
            return WebServices.instance.SendWebRequest(m_reqPara);
        }
        public static APIDetails Send_Post_Request(this WWWForm m_requestData, WebRequestKey m_webRequestKey, Action<ResponseData> m_callBackMethod = null)
        {
            RequestParameters m_reqPara = new RequestParameters(m_webRequestKey, WebRequestMethod.PostWithFormData, m_requestData, m_callBackMethod);
            return WebServices.instance.SendWebRequest(m_reqPara);
        }
        public static APIDetails Send_Get_Request(this WebRequestKey m_webRequestKey, Action<ResponseData> m_callBackMethod = null)
        {
            RequestParameters m_reqPara = new RequestParameters(m_webRequestKey, WebRequestMethod.Get, null, m_callBackMethod);
            return WebServices.instance.SendWebRequest(m_reqPara);
        }

        /// <summary>
        /// Builds a GetTexture request under the GetUserDetails key and sends the result of SetURL,
        /// which is given m_url as the address.
        /// </summary>
        public static APIDetails DownloadTexture(this string m_url, Action<ResponseData> m_callBackMethod = null)
        {
            RequestParameters m_reqPara = new RequestParameters(WebRequestKey.GetUserDetails, WebRequestMethod.GetTexture, null, m_callBackMethod);
            return WebServices.instance.SendWebRequest(m_reqPara.SetURL(m_url));
        }
    }
}
