// Stand-in for the Java side of Google Play Games sign-in (not Google's code, not the game maker's):
// the Google API client, a sign-in helper held by the game's activity, and that activity. The
// sign-in needs no account UI: it signs in a local player one frame after it is asked, and never
// fails. The game's own Java class names are registered for these by the start program.
using UnityEngine.Android;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>com.google.android.gms.common.api.GoogleApiClient.</summary>
    public class GoogleApiClient
    {
        bool _Connected, _Connecting;

        public bool isConnected() { return _Connected; }

        public bool isConnecting() { return _Connecting; }

        /// <summary>Connects the local player on the next frame.</summary>
        internal void connect()
        {
            if (_Connected || _Connecting) return;
            _Connecting = true;
            Host.Later(() =>
            {
                if (!_Connecting) return;
                _Connecting = false;
                _Connected = true;
            });
        }

        internal void disconnect() { _Connected = _Connecting = false; }
    }

    /// <summary>The sign-in helper: it owns the API client and starts and ends the player's sign-in.</summary>
    public class GameHelper
    {
        readonly GoogleApiClient _Client = new GoogleApiClient();

        /// <summary>Set when the player backs out of the account UI, which the local player has none of.</summary>
        public bool mSignInCancelled;

        /// <summary>Nothing signs the local player in by itself, so there are no automatic attempts to limit.</summary>
        public void setMaxAutoSignInAttempts(int max) { }

        public void beginUserInitiatedSignIn()
        {
            mSignInCancelled = false;
            _Client.connect();
        }

        public void signOut() { _Client.disconnect(); }

        public bool isConnecting() { return _Client.isConnecting(); }

        /// <summary>The local player's sign-in does not fail.</summary>
        public bool hasSignInError() { return false; }

        public GoogleApiClient getApiClient() { return _Client; }

        public void reconnectClient()
        {
            _Client.disconnect();
            _Client.connect();
        }
    }

    /// <summary>The game's activity: the player's activity holding the sign-in helper.</summary>
    public class SignInActivity : Activity
    {
        public GameHelper mGameHelper = new GameHelper();
    }
}
