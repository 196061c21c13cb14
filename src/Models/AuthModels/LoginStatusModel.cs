/*
 * Holds a boolean Status and a Role string, with no logic of its own.
 */
namespace local_api.Models.AuthModels
{
    public class LoginStatusModel
    {
        public bool Status { get; set; }
        public string Role {  get; set; }
    }
}
