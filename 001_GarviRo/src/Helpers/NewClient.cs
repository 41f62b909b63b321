/*
 * Wraps one shared HttpClient in static helpers that send JSON GET and POST requests to the
 * service, deserialize the reply with Newtonsoft.Json and report failures instead of throwing.
 * Init must run first. It creates the HttpClient with a fixed "callfor" header, builds the nested
 * BaseClient around it, keeps the "Token" header in step with login changes and routes
 * BaseClient's error event to CatchError. The static methods build the address and forward to
 * BaseClient. BaseClient's synchronous methods block on the HttpClient tasks, and its async
 * variants run those same methods on the thread pool. On a failure callers get default(TResult),
 * such as null or 0, rather than an exception.
 */
using GarviRo.CommonUtilities;
using GarviRo.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GarviRo.Helpers
{
    static class NewClient
    {
        /// <summary>
        /// Set only by Init, and every static data method below dereferences it, so calling any of
        /// them before Init throws NullReferenceException.
        /// </summary>
        private static BaseClient Client;
        /// <summary>
        /// Shared by BaseClient and GetStreamAsync, so headers set on it go out with every request
        /// this class makes.
        /// </summary>
        static HttpClient httpClient;
        public static void Init()
        {
            httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("callfor","app");
            Client = new BaseClient(httpClient);
            // Remove before Add replaces any previous token, so at most one Token header is sent
            // after each login change.
            LoginHelper.LoginDetailChanged += loginDetails =>
            {
                httpClient.DefaultRequestHeaders.Remove("Token");
                httpClient.DefaultRequestHeaders.Add("Token", loginDetails?.UserToken);
            };
            // Errors caught inside BaseClient's own methods reach CatchError through this event;
            // the header-returning methods and PostDataWithHeaderAsync call CatchError directly
            // instead.
            Client.OnErrorOccured += CatchError;
        }

        /// <summary>
        /// Reports a failed request with its URL, request body and whether a token was sent.
        /// Nothing is reported when no response exists, for example when sending threw or a null
        /// response was dereferenced, or when the server answered 408 Request Timeout.
        /// </summary>
        private static void CatchError(Exception ee, string Url, HttpResponseMessage response)
        {
            try
            {
                if (response == null || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                {
                    return;
                }
                var properties = new Dictionary<string, string>
                {
                    { "URL", Url }
                };
                // Blocks on reading the request body; a missing request message or content gives a
                // null entry.
                properties.Add("Content", response.RequestMessage?.Content?.ReadAsStringAsync().Result);
                var token = response.RequestMessage?.Headers?.FirstOrDefault(x => x.Key == "Token").Value?.FirstOrDefault();
                // Only the presence of a token is recorded: a value becomes "***" and an empty or
                // missing one becomes null, so the token itself never goes to tracking.
                properties.Add("Token", string.IsNullOrEmpty(token) ? null : "***");
                AppCenterMethods.TrackError(ee, properties);
            }
            catch (Exception ex)
            {
                // Any failure while collecting the properties is reported on its own, so this
                // handler does not throw back into the request method that raised it.
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// A non-null BaseUrl is used as the whole address, because ?? binds looser than +;
        /// otherwise Url is appended to CommonData.ServiceURL, so Url "user/list" becomes
        /// ServiceURL + "user/list". Every forwarder below builds its address the same way.
        /// </summary>
        public static Task<TResult> GetDataAsync<TResult>(string Url, string BaseUrl = null)
        {
            return Client.GetDataAsync<TResult>(BaseUrl ?? CommonData.ServiceURL + Url);
        }

        public static Task<TResult> GetDataAsync<TResult>(string Url, CancellationToken cancellationToken, string BaseUrl = null)
        {
            return Client.GetDataAsync<TResult>(BaseUrl ?? CommonData.ServiceURL + Url, cancellationToken);
        }

        /// <summary>
        /// Blocks the calling thread until the request and deserialization finish.
        /// </summary>
        public static TResult GetData<TResult>(string Url, string BaseUrl = null)
        {
            return Client.GetData<TResult>(BaseUrl ?? CommonData.ServiceURL + Url);
        }

        public static Task<TResult> PostDataAsync<TSender, TResult>(TSender sender, string Url, string BaseUrl = null)
        {
            return Client.PostDataAsync<TSender, TResult>(sender, BaseUrl ?? CommonData.ServiceURL + Url);
        }

        public static Task<TResult> PostDataAsync<TSender, TResult>(TSender sender, string Url, CancellationToken token, string BaseUrl = null)
        {
            return Client.PostDataAsync<TSender, TResult>(sender, BaseUrl ?? CommonData.ServiceURL + Url, token);
        }

        public static TResult PostData<TSender, TResult>(TSender sender, string Url, string BaseUrl = null)
        {
            return Client.PostData<TSender, TResult>(sender, BaseUrl ?? CommonData.ServiceURL + Url);
        }

        public static TResult PostData<TSender, TResult>(TSender sender, string Url, CancellationToken token, string BaseUrl = null)
        {
            return Client.PostData<TSender, TResult>(sender, BaseUrl ?? CommonData.ServiceURL + Url, token);
        }

        /// <summary>
        /// GetHeaderFunc runs before the response is disposed, so it must copy out whatever it
        /// needs; on failure the tuple holds default(TResult) and a null header.
        /// </summary>
        public static (TResult, THeader) PostDataWithHeader<TSender, TResult, THeader>(TSender sender, string Url, Func<HttpResponseHeaders, THeader> GetHeaderFunc, CancellationToken token, string BaseUrl = null) where THeader : class
        {
            return Client.PostDataWithHeader<TSender, TResult, THeader>(sender, BaseUrl ?? CommonData.ServiceURL + Url, GetHeaderFunc, token);
        }

        /// <summary>
        /// Posts sender and returns the deserialized body together with the first value of the
        /// response header named HeaderKey, matched ignoring case. Both parts stay default, with
        /// the value null, when the header is absent or the call fails.
        /// </summary>
        public static Task<(TResult Result, string Value)> PostDataWithHeaderAsync<TSender, TResult>(TSender sender, string Url, string HeaderKey, string BaseUrl = null)
        {
            return Task.Run(() =>
            {
                var result = default(TResult);
                string value = null;
                HttpResponseMessage responseMessage = null;
                try
                {
                    // This call does not check the status and returns null after reporting if
                    // sending threw; the next line then throws NullReferenceException, which
                    // CatchError ignores because the response is null.
                    responseMessage = Client.PostAndGetHttpResponseMessage(sender, BaseUrl ?? CommonData.ServiceURL + Url);
                    responseMessage.EnsureSuccessStatusCode();
                    result = JsonConvert.DeserializeObject<TResult>(responseMessage.Content.ReadAsStringAsync().Result);
                    var keyvalue = responseMessage.Headers
                                                    .FirstOrDefault(x => string.Equals(x.Key,
                                                                                       HeaderKey,
                                                                                       StringComparison.OrdinalIgnoreCase));
                    // A missing header yields a default KeyValuePair whose Value is null, so value
                    // stays null.
                    value = keyvalue.Value?.FirstOrDefault();

                }
                catch (Exception e)
                {
                    CatchError(e, BaseUrl ?? CommonData.ServiceURL + Url, responseMessage);
                }
                finally
                {
                    // The response is owned here and disposed only after both the body and the
                    // header have been read.
                    responseMessage?.Dispose();
                }

                return (result, value);
            });
        }

        /// <summary>
        /// Uses Url exactly as given, without the ServiceURL prefix, and reports nothing, so
        /// failures surface through the returned task; the shared default headers are still sent.
        /// </summary>
        public static Task<System.IO.Stream> GetStreamAsync(string Url)
        {
            return httpClient.GetStreamAsync(Url);
        }

        /// <summary>
        /// Performs the HTTP calls on the HttpClient it is given. Each method catches its own
        /// exceptions, raises OnErrorOccured with the URL and whatever response exists, and returns
        /// a default result.
        /// </summary>
        class BaseClient
        {
            readonly HttpClient httpClient;
            public delegate void OnErrorOccuredDelegate(Exception exception, string Url, HttpResponseMessage responseMessage);
            /// <summary>
            /// Raised with a null response when no response was received, so every handler has to
            /// allow for that.
            /// </summary>
            public event OnErrorOccuredDelegate OnErrorOccured;


            public BaseClient(HttpClient client)
            {
                httpClient = client;
            }
            public BaseClient() : this(new HttpClient())
            {

            }

            public BaseClient(Uri BaseAddress) : this(new HttpClient { BaseAddress = BaseAddress })
            {

            }

            /// <summary>
            /// EnsureSuccessStatusCode turns any non-success status into an exception that reaches
            /// the catch with the response still set. The body is then deserialized, and the
            /// response is disposed in finally whenever one was received. Returns default(TResult)
            /// on failure and also when the body is the JSON literal null.
            /// </summary>
            public TResult GetData<TResult>(string Url)
            {
                var result = default(TResult);
                var response = (HttpResponseMessage)null;

                try
                {
                    // GetAwaiter().GetResult() rethrows the original exception, whereas the
                    // .Result calls in the other methods wrap it in an AggregateException.
                    response = httpClient.GetAsync(Url).GetAwaiter().GetResult();
                    response.EnsureSuccessStatusCode();

                    result = JsonConvert.DeserializeObject<TResult>(response.Content.ReadAsStringAsync().Result);
                }
                catch (Exception e)
                {
                    OnErrorOccured?.Invoke(e, Url, response);
                }
                finally
                {
                    response?.Dispose();
                }
                return result;
            }

            /// <summary>
            /// Token overload of GetData: a TaskCanceledException reaching the first catch is
            /// dropped without being reported, and the result stays default.
            /// </summary>
            public TResult GetData<TResult>(string Url, CancellationToken token)
            {
                var result = default(TResult);
                var response = (HttpResponseMessage)null;

                try
                {
                    response = httpClient.GetAsync(Url, token).Result;
                    response.EnsureSuccessStatusCode();

                    result = JsonConvert.DeserializeObject<TResult>(response.Content.ReadAsStringAsync().Result);
                }
                catch (TaskCanceledException)
                {

                }
                catch (Exception e)
                {
                    OnErrorOccured?.Invoke(e, Url, response);
                }
                finally
                {
                    response?.Dispose();
                }
                return result;
            }

            /// <summary>
            /// Serializes obj to a UTF-8 JSON body, posts it and deserializes the reply; a null obj
            /// is sent as the JSON literal null.
            /// </summary>
            public TResult PostData<TSender, TResult>(TSender obj, string Url)
            {
                var result = default(TResult);
                var response = (HttpResponseMessage)null;
                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                    response = httpClient.PostAsync(Url, content).Result;
                    response.EnsureSuccessStatusCode();
                    result = JsonConvert.DeserializeObject<TResult>(response.Content.ReadAsStringAsync().Result);
                }

                catch (Exception e)
                {
                    OnErrorOccured?.Invoke(e, Url, response);
                }
                finally
                {
                    response?.Dispose();
                }
                return result;
            }

            /// <summary>
            /// Token overload of PostData, with the same silent handling of TaskCanceledException
            /// as the token GET.
            /// </summary>
            public TResult PostData<TSender, TResult>(TSender obj, string Url, CancellationToken token)
            {
                var result = default(TResult);
                var response = (HttpResponseMessage)null;
                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                    response = httpClient.PostAsync(Url, content, token).Result;
                    response.EnsureSuccessStatusCode();
                    result = JsonConvert.DeserializeObject<TResult>(response.Content.ReadAsStringAsync().Result);
                }
                catch (TaskCanceledException)
                {

                }
                catch (Exception e)
                {
                    OnErrorOccured?.Invoke(e, Url, response);
                }
                finally
                {
                    response?.Dispose();
                }
                return result;
            }

            /// <summary>
            /// Returns the response even when its status is not a success, after reporting it; the
            /// caller owns it and must dispose it. Null is returned only when sending itself threw.
            /// </summary>
            public HttpResponseMessage GetHttpResponseMessage(string Url)
            {
                HttpResponseMessage response = null;
                try
                {
                    response = httpClient.GetAsync(Url).Result;
                    response.EnsureSuccessStatusCode();
                }
                catch (Exception e)
                {
                    OnErrorOccured?.Invoke(e, Url, response);
                }
                return response;
            }

            public HttpResponseMessage GetHttpResponseMessage(string Url, CancellationToken token)
            {
                HttpResponseMessage response = null;
                try
                {
                    response = httpClient.GetAsync(Url, token).Result;
                    response.EnsureSuccessStatusCode();
                }
                catch (Exception e)
                {
                    OnErrorOccured?.Invoke(e, Url, response);
                }
                return response;
            }

            /// <summary>
            /// Unlike the other POST methods, this one does not check the status code, so the
            /// caller decides how to treat it and must dispose the response. Null is returned when
            /// serialization or sending threw.
            /// </summary>
            public HttpResponseMessage PostAndGetHttpResponseMessage<TSender>(TSender obj, string Url)
            {
                HttpResponseMessage response = null;
                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                    response = httpClient.PostAsync(Url, content).Result;
                }
                catch (Exception e)
                {
                    OnErrorOccured?.Invoke(e, Url, response);
                }
                return response;
            }

            public HttpResponseMessage PostAndGetHttpResponseMessage<TSender>(TSender obj, string Url, CancellationToken token)
            {
                HttpResponseMessage response = null;
                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                    response = httpClient.PostAsync(Url, content, token).Result;
                }
                catch (Exception e)
                {
                    OnErrorOccured?.Invoke(e, Url, response);
                }
                return response;
            }

            /// <summary>
            /// Runs synchronously despite its name and takes no token. It posts through the static
            /// NewClient.Client rather than this instance, so NewClient.Init must have run, and it
            /// reports through CatchError rather than the event.
            /// </summary>
            public (TResult, THeader) PostDataWithHeaderAsync<TSender, TResult, THeader>(TSender sender, string Url, Func<HttpResponseHeaders, THeader> GetHeaderFunc) where THeader : class
            {
                var result = default(TResult);
                var header = default(THeader);
                HttpResponseMessage responseMessage = null;
                try
                {
                    responseMessage = NewClient.Client.PostAndGetHttpResponseMessage(sender, Url);
                    responseMessage.EnsureSuccessStatusCode();
                    result = JsonConvert.DeserializeObject<TResult>(responseMessage.Content.ReadAsStringAsync().Result);
                    // Headers are read here, before the response is disposed in finally.
                    header = GetHeaderFunc?.Invoke(responseMessage.Headers);
                }
                catch (Exception e)
                {
                    CatchError(e, Url, responseMessage);
                }
                finally
                {
                    responseMessage?.Dispose();
                }

                return (result, header);
            }

            /// <summary>
            /// Token variant of the method above, and the one the static PostDataWithHeader
            /// forwards to.
            /// </summary>
            public (TResult, THeader) PostDataWithHeader<TSender, TResult, THeader>(TSender sender, string Url, Func<HttpResponseHeaders, THeader> GetHeaderFunc, CancellationToken token) where THeader : class
            {
                var result = default(TResult);
                var header = default(THeader);
                HttpResponseMessage responseMessage = null;
                try
                {
                    responseMessage = NewClient.Client.PostAndGetHttpResponseMessage(sender, Url, token);
                    responseMessage.EnsureSuccessStatusCode();
                    result = JsonConvert.DeserializeObject<TResult>(responseMessage.Content.ReadAsStringAsync().Result);
                    header = GetHeaderFunc?.Invoke(responseMessage.Headers);
                }
                catch (Exception e)
                {
                    CatchError(e, Url, responseMessage);
                }
                finally
                {
                    responseMessage?.Dispose();
                }

                return (result, header);
            }


            /** Async functions **/

            public Task<TResult> GetDataAsync<TResult>(string Url)
            {
                // Runs the blocking GetData on a thread-pool thread so it can be awaited without
                // blocking the caller; errors are still swallowed and the task completes with
                // default(TResult).
                return Task.Run(() =>
                {
                    return GetData<TResult>(Url);
                });
            }

            public Task<TResult> PostDataAsync<TSender, TResult>(TSender obj, string Url)
            {
                return Task.Run(() =>
                {
                    return PostData<TSender, TResult>(obj, Url);
                });
            }

            public Task<HttpResponseMessage> GetHttpResponseMessageAsync(string Url)
            {
                return Task.Run(() =>
                {
                    return GetHttpResponseMessage(Url);
                });
            }

            public Task<HttpResponseMessage> PostAndGetHttpResponseMessageAsync<TSender>(TSender obj, string Url)
            {
                return Task.Run(() =>
                {
                    return PostAndGetHttpResponseMessage(obj, Url);
                });
            }

            public Task<TResult> GetDataAsync<TResult>(string Url, CancellationToken token)
            {
                // Passing the token to Task.Run means a token already cancelled before the work
                // starts cancels the task without sending anything, so awaiting it throws
                // TaskCanceledException instead of returning default.
                return Task.Run(() =>
                {
                    return GetData<TResult>(Url, token);
                }, token);
            }

            public Task<TResult> PostDataAsync<TSender, TResult>(TSender obj, string Url, CancellationToken token)
            {
                return Task.Run(() =>
                {
                    return PostData<TSender, TResult>(obj, Url, token);
                }, token);
            }

            public Task<HttpResponseMessage> GetHttpResponseMessageAsync(string Url, CancellationToken token)
            {
                return Task.Run(() =>
                {
                    return GetHttpResponseMessage(Url, token);
                }, token);
            }

            public Task<HttpResponseMessage> PostAndGetHttpResponseMessageAsync<TSender>(TSender obj, string Url, CancellationToken token)
            {
                return Task.Run(() =>
                {
                    return PostAndGetHttpResponseMessage(obj, Url, token);
                }, token);
            }
        }

    }
}
