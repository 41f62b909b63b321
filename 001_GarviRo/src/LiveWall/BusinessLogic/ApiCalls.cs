/*
 * Wraps each live-wall server endpoint in a static method that sends a request body to a relative
 * URL through NewClient and returns a task typed to the expected reply. GetCastSession is the only
 * call that uses a GET. Each of the others is a POST whose body is the passed model, a raw string
 * or a new anonymous object. Callers await the returned tasks, and the class keeps no state
 * between calls apart from its constant paths.
 */
using GarviRo.Helpers;
using GarviRo.LiveWall.Model;
using PagingList;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarviRo.LiveWall.BusinessLogic
{
    static class ApiCalls
    {
        /// <summary>
        /// GetWallData and GetWallPost both send a WallSearch body to this path. The first reads
        /// the reply as a plain list and the second as a paging list.
        /// </summary>
        const string GetWallUrl = "Wall/WallData";
        const string PostWallUrl = "Wall/InsertWallData";

        public static Task<List<PostDataModel>> GetWallData(WallSearch wall = null)
        {
            // The post runs on a pool thread, and .Result blocks that thread rather than the
            // caller. A failed request faults the returned task with an AggregateException that
            // wraps the original error. A null wall is passed on as the body unchanged.
            return Task.Run(() =>
                            NewClient.PostDataAsync<WallSearch, List<PostDataModel>>(wall, GetWallUrl).Result
            );
        }
        /// <summary>
        /// One page of the feed: Top gives the newest posts, Bottom the posts older than
        /// search.PostId. Same request and response as GetWallData.
        /// </summary>
        public static Task<BasePagingList<PostDataModel>> GetWallPost(WallSearch search)
        {
            return NewClient.PostDataAsync<WallSearch, BasePagingList<PostDataModel>>(search, GetWallUrl);
        }
        public static Task<List<PostDataModel>> PostWallData(PostDataModel post)
        {
            return NewClient.PostDataAsync<PostDataModel, List<PostDataModel>>(post, PostWallUrl);
        }
        public static Task<DetailsPageModel> GetWallDetails(int WallId)
        {
            return NewClient.PostDataAsync<object, DetailsPageModel>(new { WallId = WallId }, "Wall/GetCommentDetails");
        }
        public static Task<LikeComment> LikeClicked(int PostId, bool IsLike)
        {
            return NewClient.PostDataAsync<object, LikeComment>(new { PostId = PostId, IsLike = IsLike }, "Wall/InsertLikeData");
        }
        public static Task<Comments> CommentInsertOrUpdate(int PostId, int CommentId, string Comment)
        {
            return NewClient.PostDataAsync<object, Comments>(new { PostId = PostId, CommentId = CommentId, Comment = Comment }, "Wall/InsertCommemtData");
        }
        //delete comment
        public static Task<bool> DeleteComment(int PostId, int CommentId, string Comment, string CommentedBy)
        {
            return NewClient.PostDataAsync<object, bool>(new { PostId = PostId, CommentId = CommentId, Comment = Comment, CommentedBy = CommentedBy }, "Wall/DeleteComment");
        }
        //get posts list
        public static Task<GetPostLst> GetPostList(int PageIndex, string title)
        {
            return NewClient.PostDataAsync<object, GetPostLst>(new { PageIndex = PageIndex, title = title }, "Wall/GetPostList");
        }
        //DeletePost
        public static Task<bool> DeletePost(int wallid)
        {
            return NewClient.PostDataAsync<object, bool>(new { wallid = wallid }, "Wall/DeleteWallPost");
        }
        public static Task<List<AccsessUserDetail>> AccessUserDetail(string str)
        {
            // The string is sent as the whole body, and the query value is fixed to MasterLiveWall
            // for every call.
            return NewClient.PostDataAsync<string, List<AccsessUserDetail>>(str, "Wall/UserDetailForAccessModual?str=MasterLiveWall");
        }
        public static Task<string> GetCastSession()
        {
            return NewClient.GetDataAsync<string>("Wall/GetCastSession");
        }
    }
}
