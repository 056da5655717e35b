// Stand-in for the app's sign-in service (an identity provider, not rebuilt): it signs in the
// account named by NEONATALIE_USER (default "trainer"); NEONATALIE_USER_APPROVED=false marks an
// account without the data agreement. The same name always gives the same user id.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace SignIn
{
    public class SignedInUser
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public bool ApprovedNeoNatalie { get; set; }
    }

    public static class SignInClient
    {
        public static Task<SignedInUser> SignInAsync()
        {
            var name = Environment.GetEnvironmentVariable("NEONATALIE_USER") ?? "trainer";
            return Task.FromResult(new SignedInUser
            {
                Id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name))),
                UserName = name,
                ApprovedNeoNatalie = Environment.GetEnvironmentVariable("NEONATALIE_USER_APPROVED") != "false"
            });
        }

        public static Task SignOutAsync() => Task.CompletedTask;
    }
}
