/*
 * Adds no members of its own and reuses the base delegate model.
 */
using GarviRo.B2B.Models;

namespace GarviRo.B2B.Requests.Models
{
    internal class ReceivedRequestModel : BaseDelegateModel
    {
    }
}
