/*
 * Sends the game's HTTP requests through one shared HttpClient and keeps a flag for whether the
 * API host can be reached. SendWebRequest starts SendAsync without awaiting it. SendAsync builds
 * the message with CreateRequest, adds the player's token, awaits the reply on pool threads and
 * queues the result to the game loop through EngineHost.Post, where textures are built and the
 * caller's callback runs. Each request's outcome sets the reachability flag, and so does
 * CheckInternetConnection, which Start schedules to repeat; IsInternetAvailable combines this flag
 * with the device's own network state.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CasinoGames;
using UnityEngine;

/// <summary>
/// Shared HTTP client of the game. Requests run off the game loop; every callback is handed back
/// to the game loop with a ResponseData, so callers may touch the UI from it.
/// </summary>
public class WebServices : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if more than one of these components exists, the last one to wake is the
    /// one other code reaches.
    /// </summary>
    public static WebServices instance;

    /// <summary>
    /// The client's own timeout is switched off, so each request's CancellationTokenSource in
    /// SendAsync sets the limit, which differs for images and API calls.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

    /// <summary>
    /// Result of the last request or background connect to the API host; written from pool threads.
    /// </summary>
    private volatile bool _isServerReachable = true;
    /// <summary>
    /// Keeps a slow connect attempt from being overlapped by the next repeat; it is set on the game
    /// loop and cleared on a pool thread.
    /// </summary>
    private volatile bool _isCheckingConnection;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        InvokeRepeating(nameof(CheckInternetConnection), 0f, WebConstants.INTERNET_CHECK_DELAY);
    }

    public bool IsInternetAvailable()
    {
        // _isServerReachable starts true, so until a request or check fails this reports only the
        // device's own network state.
        return Application.internetReachability != NetworkReachability.NotReachable && _isServerReachable;
    }

    public APIDetails SendWebRequest(RequestParameters requestParameters)
    {
        string token = PlayerDataManager.IS_LOGED_IN ? PlayerDataManager.GetPlayerData().token : null;
        // Not awaited: the caller learns the outcome only through requestParameters.callBack.
        _ = SendAsync(requestParameters, token);
        return new APIDetails();
    }

    private async Task SendAsync(RequestParameters requestParameters, string token)
    {
        ResponseData responseData = new ResponseData(requestParameters.requestKey);
        bool isTexture = requestParameters.requestMethod == WebRequestMethod.GetTexture;
        byte[] textureBytes = null;
        // The limit is in seconds. One token covers both sending and reading the body, so a slow
        // download that has already received its headers still times out.
        int timeOut = isTexture ? WebConstants.MAX_WAITING_TIME_TO_DOWNLOAD_IMAGE : WebConstants.MAX_API_WAITING_TIME;

        using (CancellationTokenSource cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(timeOut)))
        {
            try
            {
                using (HttpRequestMessage request = CreateRequest(requestParameters))
                {
                    if (!string.IsNullOrEmpty(token))
                    {
                        request.Headers.TryAddWithoutValidation("token", token);
                    }

                    using (HttpResponseMessage response = await _httpClient.SendAsync(request, cancellation.Token).ConfigureAwait(false))
                    {
                        // Any HTTP status, including an error status, proves the host answered, so
                        // reachability is set true before the status is checked.
                        _isServerReachable = true;
                        if (!response.IsSuccessStatusCode)
                        {
                            responseData.errorMessage = "Server error " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                        else if (isTexture)
                        {
                            // Only the bytes are read here; the Texture2D is built later on the
                            // game loop, where Unity objects must be made.
                            textureBytes = await response.Content.ReadAsByteArrayAsync(cancellation.Token).ConfigureAwait(false);
                        }
                        else
                        {
                            responseData.response = await response.Content.ReadAsStringAsync(cancellation.Token).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Reached when the timeOut limit passes; the host then counts as unreachable until
                // a later check or request succeeds.
                _isServerReachable = false;
                responseData.errorMessage = "Request timed out, please check your internet connection";
            }
            catch (HttpRequestException e)
            {
                // A failure to connect or to complete the HTTP exchange also marks the host
                // unreachable.
                _isServerReachable = false;
                responseData.errorMessage = "Unable to connect to server: " + e.Message;
            }
            catch (Exception e)
            {
                // A bad address (e.g. an empty url) still answers the caller.
                responseData.errorMessage = "Request failed: " + e.Message;
            }
        }

        // Because of ConfigureAwait(false), the code above runs on a pool thread, so the rest is
        // queued to the game loop. The callback runs for successes and failures alike.
        EngineHost.Post(() =>
        {
            if (textureBytes != null)
            {
                Texture2D texture = new Texture2D(2, 2);
                // LoadImage returns false for data it cannot decode as an image, and
                // responseData.texture then stays null.
                if (texture.LoadImage(textureBytes))
                {
                    responseData.texture = texture;
                }
                else
                {
                    responseData.errorMessage = "Downloaded data is not an image";
                }
            }
            if (!string.IsNullOrEmpty(responseData.errorMessage))
            {
                Debug.LogWarning(requestParameters.requestKey + " " + requestParameters.url + " : " + responseData.errorMessage);
            }
            requestParameters.callBack?.Invoke(responseData);
        });
    }

    private static HttpRequestMessage CreateRequest(RequestParameters requestParameters)
    {
        // Get and GetTexture both send a GET with no body; they differ only in how SendAsync reads
        // the reply.
        if (requestParameters.requestMethod == WebRequestMethod.Get || requestParameters.requestMethod == WebRequestMethod.GetTexture)
        {
            return new HttpRequestMessage(HttpMethod.Get, requestParameters.url);
        }

        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, requestParameters.url);
        // The type of data, not requestMethod, picks the encoding: any non-GET request whose data
        // is a WWWForm goes as multipart, even with method Post.
        if (requestParameters.data is WWWForm form)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in form.fields)
            {
                content.Add(new StringContent(field.Value, Encoding.UTF8), field.Key);
            }
            foreach (KeyValuePair<string, byte[]> file in form.binaryFields)
            {
                // Unity's WWWForm defaults for a binary field: "<field>.dat", application/octet-stream.
                ByteArrayContent fileContent = new ByteArrayContent(file.Value);
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                content.Add(fileContent, file.Key, file.Key + ".dat");
            }
            request.Content = content;
        }
        else
        {
            // Null data sends the empty JSON object {}. Data that is neither a string nor a
            // WWWForm fails this cast, and SendAsync's general catch reports that as "Request
            // failed: ...".
            request.Content = new StringContent((string)requestParameters.data ?? "{}", Encoding.UTF8, "application/json");
        }
        return request;
    }

    /// <summary>
    /// Background reachability check: a TCP connect to the API host, one at a time.
    /// </summary>
    private void CheckInternetConnection()
    {
        if (_isCheckingConnection)
        {
            return;
        }
        _isCheckingConnection = true;
        // A URL without an explicit port gets its scheme's default, for example 443 for https, and
        // that is the port tried below.
        Uri apiUri = new Uri(WebConstants.API_URL);
        Task.Run(async () =>
        {
            try
            {
                using (TcpClient tcpClient = new TcpClient())
                using (CancellationTokenSource cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(WebConstants.INTERNET_CHECK_DELAY)))
                {
                    // The connect is abandoned after INTERNET_CHECK_DELAY seconds, the same as the
                    // repeat interval, so a check normally ends before the next one is due.
                    await tcpClient.ConnectAsync(apiUri.Host, apiUri.Port, cancellation.Token);
                }
                _isServerReachable = true;
            }
            catch (Exception)
            {
                // Any failure, the timeout included, marks the host unreachable until a later
                // check or request succeeds.
                _isServerReachable = false;
            }
            _isCheckingConnection = false;
        });
    }
}

/// <summary>
/// One request: key, method, body (JSON text or WWWForm) and the callback.
/// </summary>
public class RequestParameters
{
    public WebRequestKey requestKey;
    public WebRequestMethod requestMethod;
    public object data;
    public Action<ResponseData> callBack;
    public string url;

    public RequestParameters(WebRequestKey requestKey, WebRequestMethod requestMethod, object data, Action<ResponseData> callBack)
    {
        this.requestKey = requestKey;
        this.requestMethod = requestMethod;
        this.data = data;
        this.callBack = callBack;
        // Defaults to the key's API address; SetURL can replace it afterwards.
        url = WebConstants.GetApiUrl(requestKey);
    }

    public static RequestParameters PostRequest(WebRequestKey requestKey, string json, Action<ResponseData> callBack)
    {
        return new RequestParameters(requestKey, WebRequestMethod.Post, json, callBack);
    }

    public static RequestParameters PostRequest(WebRequestKey requestKey, WWWForm form, Action<ResponseData> callBack)
    {
        return new RequestParameters(requestKey, WebRequestMethod.PostWithFormData, form, callBack);
    }

    public RequestParameters SetMethodType(WebRequestMethod requestMethod)
    {
        this.requestMethod = requestMethod;
        return this;
    }

    public RequestParameters SetURL(string url)
    {
        this.url = url;
        return this;
    }
}

/// <summary>
/// What came back: the body text, or an error message when the request failed.
/// </summary>
public class ResponseData
{
    public string response = "";
    public string errorMessage = "";
    public WebRequestKey requestKey;
    /// <summary>
    /// Set for WebRequestMethod.GetTexture.
    /// </summary>
    public Texture2D texture;

    public ResponseData(WebRequestKey requestKey)
    {
        this.requestKey = requestKey;
    }

    public bool IsResponseFound(out string error)
    {
        if (!string.IsNullOrEmpty(errorMessage))
        {
            error = errorMessage;
            return false;
        }
        // An empty body also counts as a failure. For GetTexture requests the response stays
        // empty, so callers should check texture rather than this method.
        if (string.IsNullOrEmpty(response))
        {
            error = "No response from server";
            return false;
        }
        error = "";
        return true;
    }
}

/// <summary>
/// Handle of a sent request.
/// </summary>
public class APIDetails
{
}

public enum WebRequestKey
{
    Login,
    SignUp,
    GetRoomDetails,
    ChangePassword,
    GetSettings,
    GetUserDetails,
    GetNumberHistory,
    TakeBet,
    GetQuizHistory,
    AddCash,
    Withdraw,
    UpdateReferralAmount,
    ReferralLink,
    LogOut,
    GameHistoryManualRoulette,
    SetLudoPlayerProgressData
}

public enum WebRequestMethod
{
    Post,
    PostWithFormData,
    Get,
    GetTexture
}
