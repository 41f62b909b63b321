/*
 * Wraps the backend's cast routes for the live cast screens: a filtered list, one cast's details,
 * a cast loaded for editing, and insert or update, each passed to NewClient as a relative route.
 * It also checks a link with a HEAD request and accepts it only when the request succeeds and the
 * host contains "youtube.com".
 */
using GarviRo.Helpers;
using GarviRo.LiveCast.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace GarviRo.LiveCast.BusinessLogic
{
    internal static class ApiCalls
    {
        public static Task<(List<LiveCastModel>, bool)> GetLiveCastData(SearchData search)
        {
            // The call blocks on .Result inside Task.Run, so the wait happens on a pool thread and
            // not on the caller's thread.
            return Task.Run(() =>
            {
                var result = NewClient.PostDataWithHeaderAsync<object, LiveCastData>(search, "Cast/GetCastData", "AllowForEdit").Result;

                // A null or non-boolean second element leaves allowfor false, so editing is denied
                // by default; a null first element returns a null list.
                bool.TryParse(result.Item2?.ToString(), out bool allowfor);
                return (result.Item1?.Table, allowfor);
            });
        }


        public static Task<Mastercast[]> MasterlivecastEdit(Edit edit)
        {
            return NewClient.PostDataAsync<Edit, Mastercast[]>(edit, "Cast/EditCastData");


        }

        public static Task<string> Masterlivecast(InsertLiveCast liveCast)
        {
            return NewClient.PostDataAsync<InsertLiveCast, string>(liveCast, "Cast/InsertUpdateCastData");


        }




        public static bool YouYubeLinkValidation(string url)
        {
            // Only absolute URIs pass, so "youtube.com/watch" with no scheme returns false before
            // any request is sent.
            bool isUrl = Uri.TryCreate(url, UriKind.Absolute, out var uriResult);

            if (isUrl == false) return false;


            bool isVideo = false;
            HttpClient client = null;
            HttpResponseMessage response = null;
            try
            {
                client = new HttpClient();
                var message = new HttpRequestMessage(HttpMethod.Head, uriResult);

                response = client.SendAsync(message).Result;
                response.EnsureSuccessStatusCode();
                isVideo = response.RequestMessage.RequestUri.DnsSafeHost.Contains("youtube.com");
            }
            catch (Exception ex)
            {
                // Any failure returns false; only InvalidOperationException is left unreported.
                if (!(ex is InvalidOperationException))
                {
                    AppCenterMethods.TrackError(ex);
                }
            }
            finally
            {
                client.Dispose();
                response?.Dispose();
            }


            return isVideo;



        }

        public static Task<LiveCastModel> GetCastData(int CastId)
        {
            return NewClient.GetDataAsync<LiveCastModel>($"Cast/GetCastDetails?CastId={CastId}");
        }
    }
}
