// Stand-in for the portal server: one account, its sign-in and the game's current result, on HttpListener
// at 127.0.0.1. Its answers are the scripts' own classes. The account may not play (expired) unless a test
// sets CanPlay.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Portal
{
    public class PortalServer : IDisposable
    {
        public int RoundSeconds = 20;
        // The expiry check: only a test's own call sets this.
        public bool CanPlay = false;

        readonly string login;
        readonly string password;
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly HttpListener listener = new HttpListener();

        public string Url { get; private set; }

        public PortalServer(string login, string password)
        {
            this.login = login;
            this.password = password;
        }

        public void Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string route = request.HttpMethod + " " + request.Url.AbsolutePath;
            int code = 200;
            string body;

            if (route == "POST /api/auth/login")
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = JsonUtility.ToJson(Login(reader.ReadToEnd()));
                }
            }
            else if (route == "GET /api/agent/result/current")
            {
                string authorization = request.Headers["Authorization"];
                if (authorization != null && authorization.StartsWith("Bearer ") && tokens.Contains(authorization.Substring(7)))
                {
                    body = JsonUtility.ToJson(Current());
                }
                else
                {
                    code = 401;
                    body = "{\"status\":false,\"message\":\"Unauthenticated.\"}";
                }
            }
            else
            {
                code = 404;
                body = "{\"status\":false,\"message\":\"Not found.\"}";
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        LoginResponseData Login(string json)
        {
            LoginRequestData request = null;
            try
            {
                request = JsonUtility.FromJson<LoginRequestData>(json);
            }
            catch (Exception)
            {
            }

            LoginResponseData response = new LoginResponseData();
            if (request == null || request.login != login || request.password != password)
            {
                response.message = "Invalid login or password.";
                return response;
            }

            response.status = true;
            response.message = "Login successful.";
            response.token = Guid.NewGuid().ToString("N");
            tokens.Add(response.token);

            DateTime today = DateTime.UtcNow.Date;
            LoginUserData user = new LoginUserData();
            user.id = 1;
            user.name = login;
            user.username = login;
            user.mobile = "";
            user.email = "";
            user.role = "agent";
            user.status = AccountStatus();
            user.start_date = today.AddDays(-30).ToString("yyyy-MM-dd");
            user.expire_date = today.AddDays(CanPlay ? 30 : -1).ToString("yyyy-MM-dd");
            user.status_message = CanPlay ? "Account is active." : "Account has expired.";
            user.can_login = true;
            user.can_play = CanPlay;
            response.user = user;
            return response;
        }

        string AccountStatus()
        {
            return CanPlay ? "active" : "expired";
        }

        // Rounds follow the clock: round n runs from n * RoundSeconds to (n + 1) * RoundSeconds, in Unix seconds.
        SlotCurrentResponse Current()
        {
            double now = (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
            long round = (long)Math.Floor(now / RoundSeconds);

            SlotCurrentData data = new SlotCurrentData();
            data.server_time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            // Rounded up, so that it never ends early.
            data.countdown = (int)Math.Ceiling((round + 1) * RoundSeconds - now);
            data.display_result = Round(round - 1);
            data.previous = data.display_result;
            data.current = Round(round);

            SlotResultItem following = Round(round + 1);
            data.next = new SlotNextItem();
            data.next.slot_no = following.slot_no;
            data.next.slot_time = following.slot_time;
            data.next.slot_code = following.slot_code;

            data.last_results = new SlotResultItem[10];
            for (int i = 0; i < 10; i++)
                data.last_results[i] = Round(round - 10 + i);

            SlotCurrentResponse response = new SlotCurrentResponse();
            response.status = true;
            response.message = CanPlay ? "" : "Account has expired.";
            response.account_status = AccountStatus();
            response.can_play = CanPlay;
            response.data = data;
            return response;
        }

        // Worked out from the round's number alone, so that every poll agrees.
        SlotResultItem Round(long round)
        {
            DateTime start = DateTime.UnixEpoch.AddSeconds(round * RoundSeconds);
            ulong mix = (ulong)round * 2654435761UL;
            ulong ex = (mix >> 8) % 10;

            SlotResultItem item = new SlotResultItem();
            item.slot_no = (int)(round % (86400 / RoundSeconds)) + 1;
            item.slot_time = start.ToString("HH:mm:ss");
            item.slot_code = start.ToString("yyyyMMdd-HHmmss");
            item.result_value = (int)((mix >> 16) % 10);
            item.result_value_ex = ex == 0 ? "2x" : ex == 1 ? "4x" : "Normal";
            return item;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
