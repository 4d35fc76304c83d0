// Stand-in for the Java side of the game's saved-games client (not the game maker's code, nor
// Google's): saved games are files in a local folder under Application.persistentDataPath, one per
// state key; a read or a write ends on the next frame. Its dialogs are system dialogs (NativeDialog)
// that the start program answers. The game's own Java class name is registered for it by the start
// program.
using System.IO;
using UnityEngine.Android;

namespace UnityEngine.SocialPlatforms
{
    public class SavedGames
    {
        // Status codes of Google Play Games.
        const int STATUS_OK = 0;
        const int STATUS_CLIENT_RECONNECT_REQUIRED = 2;
        const int STATUS_SNAPSHOT_NOT_FOUND = 4000;

        readonly GoogleApiClient _Client;
        bool _Busy;
        byte[] _LocalVersion;

        // Dialog texts, set by the game field by field.
        public string mUITitle, mUIMessage, mUIOk, mUICancel;
        public string[] mUIItems;

        public int mStatusCode;
        /// <summary>One device writes the saved games, so no conflict arises.</summary>
        public bool mIsConflict;

        public bool mIsDissmissedInfoDialog;
        public bool mIsDissmissedConfirmDialog;
        /// <summary>True when the confirm dialog's cancel button ended it.</summary>
        public bool mConfirmedResult;
        public bool mIsCanceledConfirmDialog;
        public bool mIsDissmissedSelectCancelableDialog;
        public int mSelectCancelableSelectedNum;
        /// <summary>1 for the OK button, 2 for the cancel button.</summary>
        public int mSelectCancelableSelectedButton;

        public SavedGames(Activity activity, GoogleApiClient client) { _Client = client; }

        static string Folder { get { return Path.Combine(Application.persistentDataPath, "SavedGames"); } }

        static string SlotPath(int stateKey) { return Path.Combine(Folder, "slot" + stateKey + ".bin"); }

        public bool isConnected() { return _Client.isConnected(); }

        /// <summary>The size limit of one saved game, 3 MB as on Google Play Games.</summary>
        public int getMaxDataSize() { return 3 * 1024 * 1024; }

        /// <summary>True when no read or write is running.</summary>
        public bool isWaiting() { return !_Busy; }

        public bool isConflict() { return mIsConflict; }

        public int getStatusCode() { return mStatusCode; }

        public byte[] getLocalVersion() { return _LocalVersion; }

        public bool readSavedGames(int stateKey)
        {
            return Start(() =>
            {
                var path = SlotPath(stateKey);
                _LocalVersion = File.Exists(path) ? File.ReadAllBytes(path) : null;
                return _LocalVersion != null ? STATUS_OK : STATUS_SNAPSHOT_NOT_FOUND;
            });
        }

        public bool writeSavedGames(int stateKey, byte[] data)
        {
            return Start(() =>
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(SlotPath(stateKey), data);
                return STATUS_OK;
            });
        }

        /// <summary>Runs a read or write on the next frame; without a signed-in player it ends asking for a reconnect.</summary>
        bool Start(System.Func<int> work)
        {
            if (_Busy) return false;
            _Busy = true;
            Host.Later(() =>
            {
                mStatusCode = _Client.isConnected() ? work() : STATUS_CLIENT_RECONNECT_REQUIRED;
                _Busy = false;
            });
            return true;
        }

        public void showInfoDialog(string message, string title, string ok)
        {
            mIsDissmissedInfoDialog = false;
            NativeDialog.Show(title, message).Button(ok, () => { NativeDialog.Open = null; mIsDissmissedInfoDialog = true; });
        }

        public void showConfirmDialog(string message, string title, string ok, string cancel)
        {
            mIsDissmissedConfirmDialog = mConfirmedResult = mIsCanceledConfirmDialog = false;
            NativeDialog.Show(title, message)
                .Button(ok, () => { NativeDialog.Open = null; mIsDissmissedConfirmDialog = true; })
                .Button(cancel, () => { NativeDialog.Open = null; mConfirmedResult = true; mIsDissmissedConfirmDialog = true; });
        }

        /// <summary>A single-choice list from the mUI fields: an item is chosen, then OK or cancel ends it.</summary>
        public void showSelectCancelableDialog()
        {
            mIsDissmissedSelectCancelableDialog = false;
            mSelectCancelableSelectedNum = -1;
            mSelectCancelableSelectedButton = 0;
            var dialog = NativeDialog.Show(mUITitle, mUIMessage);
            var items = mUIItems ?? new string[0];
            for (int i = 0; i < items.Length; i++)
            {
                int index = i;
                dialog.Button(items[i], () => mSelectCancelableSelectedNum = index);
            }
            dialog.Button(mUIOk, () => { NativeDialog.Open = null; mSelectCancelableSelectedButton = 1; mIsDissmissedSelectCancelableDialog = true; })
                  .Button(mUICancel, () => { NativeDialog.Open = null; mSelectCancelableSelectedButton = 2; mIsDissmissedSelectCancelableDialog = true; });
        }
    }
}
