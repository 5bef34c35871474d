// Stand-in of the Elvaren sign-in server (OpenID Connect provider under /identity): discovery, RSA keys,
// authorize (signs in the configured test user without any page), token (authorization code with PKCE,
// refresh token), userinfo and end session. Access tokens are RS256 JWTs that the API stand-in validates.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;

namespace ElvarenServer
{
    /// <summary>
    /// Keeps codes and refresh tokens only in memory and signs with an RSA key made fresh for each
    /// instance, so codes, access tokens and refresh tokens issued before a restart are no longer
    /// accepted. The user comes from the signInUser callback, matched by id or user name, and
    /// ELVAREN_REFUSE_SIGNIN, read on every authorize request, makes sign-in fail with
    /// access_denied.
    /// </summary>
    public class Identity
    {
        public const string ApiAudience = "elvaren_api";
        private static readonly TimeSpan Lifetime = TimeSpan.FromHours(8);

        private readonly Store _store;
        private readonly Func<string> _signInUser;
        private readonly RsaSecurityKey _key = new(RSA.Create(2048)) { KeyId = Guid.NewGuid().ToString("N")[..16] };
        private readonly ConcurrentDictionary<string, Grant> _codes = new();
        private readonly ConcurrentDictionary<string, Grant> _refreshTokens = new();

        private record Grant(User User, string ClientId, string RedirectUri, string Scope, string Nonce, string CodeChallenge);

        public Identity(Store store, Func<string> signInUser)
        {
            _store = store;
            _signInUser = signInUser;
        }

        public static string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}/identity";

        public void Map(WebApplication app)
        {
            app.MapGet("/identity/.well-known/openid-configuration", (HttpRequest req) =>
            {
                var issuer = Issuer(req);
                return Results.Json(new Dictionary<string, object>
                {
                    ["issuer"] = issuer,
                    ["authorization_endpoint"] = issuer + "/connect/authorize",
                    ["token_endpoint"] = issuer + "/connect/token",
                    ["userinfo_endpoint"] = issuer + "/connect/userinfo",
                    ["end_session_endpoint"] = issuer + "/connect/endsession",
                    ["jwks_uri"] = issuer + "/.well-known/jwks",
                    ["scopes_supported"] = new[] { "openid", "profile", "email", ApiAudience, "offline_access" },
                    ["response_types_supported"] = new[] { "code" },
                    ["response_modes_supported"] = new[] { "query", "form_post" },
                    ["grant_types_supported"] = new[] { "authorization_code", "refresh_token" },
                    ["subject_types_supported"] = new[] { "public" },
                    ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                    ["code_challenge_methods_supported"] = new[] { "S256" },
                    ["token_endpoint_auth_methods_supported"] = new[] { "client_secret_post" }
                });
            });

            app.MapGet("/identity/.well-known/jwks", () =>
            {
                var p = _key.Rsa.ExportParameters(false);
                return Results.Json(new
                {
                    keys = new[] { new { kty = "RSA", use = "sig", kid = _key.KeyId, alg = "RS256", n = Base64UrlEncoder.Encode(p.Modulus), e = Base64UrlEncoder.Encode(p.Exponent) } }
                });
            });

            app.MapGet("/identity/connect/authorize", Authorize);
            app.MapPost("/identity/connect/token", Token);
            app.MapGet("/identity/connect/userinfo", UserInfo);
            app.MapPost("/identity/connect/userinfo", UserInfo);
            app.MapGet("/identity/connect/endsession", (HttpRequest req) =>
            {
                var target = req.Query["post_logout_redirect_uri"].ToString();
                if (string.IsNullOrEmpty(target))
                {
                    return Results.Text("Signed out.");
                }
                var state = req.Query["state"].ToString();
                return Results.Redirect(string.IsNullOrEmpty(state) ? target : $"{target}{(target.Contains('?') ? '&' : '?')}state={Uri.EscapeDataString(state)}");
            });
        }

        private IResult Authorize(HttpRequest req)
        {
            var q = req.Query;
            var client = _store.Data.Clients.FirstOrDefault(c => c.ClientId == q["client_id"]);
            var redirectUri = q["redirect_uri"].ToString();
            if (client == null || !client.RedirectUris.Contains(redirectUri))
            {
                return Results.BadRequest(new { error = "invalid_request", error_description = "unknown client or redirect_uri" });
            }

            string Back(string query) => $"{redirectUri}{(redirectUri.Contains('?') ? '&' : '?')}{query}&state={Uri.EscapeDataString(q["state"].ToString())}";
            if (Environment.GetEnvironmentVariable("ELVAREN_REFUSE_SIGNIN") == "1")
            {
                return Results.Redirect(Back("error=access_denied"));
            }
            if (q["response_type"] != "code" || q["code_challenge_method"] != "S256" || string.IsNullOrEmpty(q["code_challenge"]))
            {
                return Results.Redirect(Back("error=invalid_request"));
            }

            var wanted = _signInUser();
            var user = _store.Data.Users.FirstOrDefault(u => u.Id == wanted || u.UserName == wanted);
            if (user == null)
            {
                return Results.Redirect(Back("error=access_denied"));
            }

            var code = Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(24));
            _codes[code] = new Grant(user, client.ClientId, redirectUri, q["scope"], q["nonce"], q["code_challenge"]);
            return Results.Redirect(Back("code=" + code));
        }

        private async Task<IResult> Token(HttpRequest req)
        {
            var f = await req.ReadFormAsync();
            var client = _store.Data.Clients.FirstOrDefault(c => c.ClientId == f["client_id"] && c.ClientSecret == f["client_secret"]);
            if (client == null)
            {
                return Results.Json(new { error = "invalid_client" }, statusCode: 401);
            }

            Grant grant;
            if (f["grant_type"] == "authorization_code")
            {
                var verifier = f["code_verifier"].ToString();
                // TryRemove makes each code usable once: a code whose client, redirect_uri or PKCE
                // verifier does not match is still spent, so the client has to start again at
                // authorize.
                if (!_codes.TryRemove(f["code"].ToString(), out grant) || grant.ClientId != client.ClientId || grant.RedirectUri != f["redirect_uri"]
                    || Base64UrlEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) != grant.CodeChallenge)
                {
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                }
            }
            else if (f["grant_type"] == "refresh_token")
            {
                // Each refresh token is spent on use, and a new one is issued below only when the
                // grant's scope contains offline_access. The nonce is dropped so ID tokens from a
                // refresh carry none.
                if (!_refreshTokens.TryRemove(f["refresh_token"].ToString(), out grant) || grant.ClientId != client.ClientId)
                {
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                }
                grant = grant with { Nonce = null };
            }
            else
            {
                return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
            }

            var issuer = Issuer(req);
            var now = DateTime.UtcNow;
            var user = grant.User;
            var common = new List<Claim>
            {
                new("sub", user.Id), new("tenant", user.Tenant), new("system_role", user.SystemRole)
            };
            var idClaims = common.Concat(new[] { new Claim("name", user.Name), new Claim("email", user.Email) }).ToList();
            if (!string.IsNullOrEmpty(grant.Nonce))
            {
                idClaims.Add(new Claim("nonce", grant.Nonce));
            }
            var accessClaims = common.Append(new Claim("scope", grant.Scope ?? string.Empty)).Append(new Claim("client_id", client.ClientId));

            string refreshToken = null;
            if ((grant.Scope ?? string.Empty).Split(' ').Contains("offline_access"))
            {
                refreshToken = Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));
                _refreshTokens[refreshToken] = grant;
            }

            return Results.Json(new
            {
                access_token = CreateToken(issuer, ApiAudience, accessClaims, now),
                id_token = CreateToken(issuer, client.ClientId, idClaims, now),
                token_type = "Bearer",
                expires_in = (int)Lifetime.TotalSeconds,
                refresh_token = refreshToken,
                scope = grant.Scope
            }, Store.Json);
        }

        private IResult UserInfo(HttpRequest req)
        {
            ClaimsPrincipal principal;
            try
            {
                principal = Validate(req);
            }
            catch (SecurityTokenException)
            {
                principal = null;
            }
            if (principal == null)
            {
                return Results.Json(new { error = "invalid_token" }, statusCode: 401);
            }
            var user = _store.Data.Users.FirstOrDefault(u => u.Id == principal.FindFirst("sub")?.Value);
            return Results.Json(new { sub = user?.Id, name = user?.Name, email = user?.Email, tenant = user?.Tenant, system_role = user?.SystemRole });
        }

        private string CreateToken(string issuer, string audience, IEnumerable<Claim> claims, DateTime now)
        {
            var handler = new JwtSecurityTokenHandler();
            var token = handler.CreateJwtSecurityToken(new SecurityTokenDescriptor
            {
                Issuer = issuer,
                Audience = audience,
                Subject = new ClaimsIdentity(claims),
                IssuedAt = now,
                NotBefore = now,
                Expires = now.Add(Lifetime),
                SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.RsaSha256)
            });
            return handler.WriteToken(token);
        }

        /// <summary>
        /// The principal of a valid bearer access token of this server, null without one; throws
        /// SecurityTokenException for a token that is not valid.
        /// </summary>
        public ClaimsPrincipal Validate(HttpRequest req)
        {
            var header = req.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
            try
            {
                return handler.ValidateToken(header[7..].Trim(), new TokenValidationParameters
                {
                    ValidIssuer = Issuer(req),
                    ValidAudience = ApiAudience,
                    IssuerSigningKey = _key,
                    ClockSkew = TimeSpan.FromMinutes(1)
                }, out _);
            }
            catch (Exception e) when (e is SecurityTokenException or ArgumentException)
            {
                throw new SecurityTokenException(e.Message);
            }
        }
    }
}
