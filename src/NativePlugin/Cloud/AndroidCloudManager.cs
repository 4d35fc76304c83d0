/*
 * Runs the Android cloud-save flow as a set of step handlers. Each handler does one step, moves on
 * with ChangeState, and returns early while a native dialog or storage request is still pending,
 * so it is called again until that step completes. The sign-in check keeps its own sub-state in
 * mStateAvailability and asks NativeGooglePlay about the connection. Save and load start a
 * CloudStorage request, read its status once it is finished, keep that status in
 * mLatestCloudStatus, and show a result dialog; closing that dialog fires OnSaved or OnLoaded. A
 * CONFLICT status on either path lists the versions for the player, resolves with the chosen one,
 * then restarts or finishes the operation.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NativePlugin.Cloud
{
	/// <summary>
	/// Overrides the base class's steps with Android dialogs and NativeGooglePlay sign-in, and
	/// sends every dialog through CallAlertViewAndroid so the tag of the last one shown is
	/// recorded.
	/// </summary>
	public class AndroidCloudManager : CloudManager {
		/// <summary>
		/// 汎用ダイアログの種類
		/// </summary>
		public enum DIALOG_TYPE
		{
			/// <summary>
			/// INFO is pinned to 0, so the others follow as 1, 2 and 3. GetDialogType maps every
			/// alert tag to one of these, and both CallAlertViewAndroid and isAlertViewActive
			/// branch on the result.
			/// </summary>
			INFO	= 0, 	// 情報ダイアログ
			SELECT			// 選択可能なダイアログ
			,CONFIRM		// 確認ダイアログ
			,INVALID		// 無効な値
		}

		/// <summary>
		/// Sub-state of the sign-in check, read only by StateCheckAvailable. BeginCheckAvailable
		/// sets it to CHECK_SIGNIN and OnCheckedAvailability puts it back to IDLE.
		/// </summary>
		public enum STATE_AVAILABILITY
		{
			IDLE,                // 待機状態
			CHECK_SIGNIN,        // サインインをする
			WAIT_SELECT,		 // ユーザーの選択待ち
			WAIT_SIGNIN,         // サインイン終了待ち
			WAIT_CLOSE,          // 失敗時のアラートダイアログが閉じるまで待つ
		}

		/// <summary>
		/// Tag of the last dialog shown. WAIT_CLOSE and the save-view and load-view wait steps
		/// switch on it, so any dialog shown in between changes which one they wait for.
		/// </summary>
		private ALERTVIEWTAG _LatestAlertView;
		private STATE_AVAILABILITY mStateAvailability;
		/// <summary>
		/// Status of the last save or load. It is kept so the error-view steps can pick
		/// GOOGLEDRIVE_UNAVAILABLE or FATAL_ERROR instead of the generic error dialog.
		/// </summary>
		private CloudStorage.STATUS mLatestCloudStatus;


		public override string TAG 
		{
			get
			{
				return "[AndroidCloudManager]";
			}
		}

		////
		/// コンストラクタ
		///
		protected override void ctor()
		{
			base.ctor();
			// The sign-in check starts idle and moves only when BeginCheckAvailable is called.
			mStateAvailability	= STATE_AVAILABILITY.IDLE;
		}


		/// <summary>
		/// Walks the action menu. START waits for the two-item select dialog; UPLOAD or DOWNLOAD
		/// then waits for the matching confirm dialog. Every path ends in IDLE with
		/// mUserSelectAction set.
		/// </summary>
		protected override void StateSelectAction()
		{
			switch(mSelectActionStatus)
			{
			case SELECTACTION.NONE:
				ChangeState(STATUS.IDLE);
				break;
				
			case SELECTACTION.START:
					if(!isAlertViewActive(ALERTVIEWTAG.SELECTACTION)){
						
						// Button 1 counts as the positive button; any other button means cancel.
						// Only items 0 and 1 exist, so any other index also cancels. For example,
						// button 1 with item 1 shows BEFORE_DL and moves to DOWNLOAD.
						bool isCancel = (CloudStorage.ACS.getSelectCancelableSelectedButton() != 1);
						int selectedNum = CloudStorage.ACS.getSelectCancelableSelectedNum();
						if(isCancel
						   || selectedNum < 0
						   || selectedNum >= 2)
						{
							Log("CloudManager::UpdateSelectAction : SelectAction cancelled.");
							mUserSelectAction = ACTION.CANCEL;
							ChangeState(STATUS.IDLE);
						}
						else if(selectedNum == 0)
						{
							CallAlertView(ALERTVIEWTAG.BEFORE_UL);
							mSelectActionStatus = SELECTACTION.UPLOAD;
						}
						else if(selectedNum == 1)
						{
							CallAlertView(ALERTVIEWTAG.BEFORE_DL);
							mSelectActionStatus = SELECTACTION.DOWNLOAD;
						}
					}
				break;
				
			case SELECTACTION.UPLOAD:
					if(!isAlertViewActive(ALERTVIEWTAG.BEFORE_UL))
					{
						// If either flag from the confirm dialog is set, the choice becomes
						// CANCEL. UPLOAD is recorded only when both flags are false.
						bool isFinished   = CloudStorage.ACS.getConfirmResult();
						bool isCanceled   = CloudStorage.ACS.isCanceledConfirmDialog();
						if(isFinished || isCanceled)
						{
							Log("CloudManager::UpdateSelectAction : Select action cancelled.");
							mUserSelectAction   = ACTION.CANCEL;
						}
						else 
						{
							mUserSelectAction   = ACTION.UPLOAD;
						}
						ChangeState(STATUS.IDLE);
						// After the reset to NONE, a later call of this step goes straight to
						// IDLE.
						mSelectActionStatus = SELECTACTION.NONE;
					}
				break;
		
			case SELECTACTION.DOWNLOAD:
				if(!isAlertViewActive(ALERTVIEWTAG.BEFORE_DL))
				{
					// The same rule as the upload branch applies: DOWNLOAD is recorded only when
					// both flags are false.
					bool isFinished   = CloudStorage.ACS.getConfirmResult();
					bool isCanceled   = CloudStorage.ACS.isCanceledConfirmDialog();
					if(isFinished || isCanceled)
					{
						Log("CloudManager::UpdateSelectAction : Select action cancelled.");
						mUserSelectAction   = ACTION.CANCEL;
					}
					else 
					{
						mUserSelectAction   = ACTION.DOWNLOAD;
					}
						ChangeState(STATUS.IDLE);
					mSelectActionStatus = SELECTACTION.NONE;
				}
				break;
			
			default:
				LogError("CloudManager::UpdateSelectAction : Impossible action.");
				break;
			}
		}
		
		/// <summary>
		/// Runs the sign-in check. It waits while a connection is underway, reports success when
		/// connected, and otherwise asks the player through GUIDE_SIGNIN before calling SignIn.
		/// Every outcome ends in OnCheckedAvailability, which also resets the sub-state.
		/// </summary>
		protected override void StateCheckAvailable()
		{
			switch(mStateAvailability)
			{
				case STATE_AVAILABILITY.IDLE:
				{
					// IDLE here means no check is pending, so the outer state drops back to idle.
					ChangeState(STATUS.IDLE);
				}break;

				// サインインチェック開始
				case STATE_AVAILABILITY.CHECK_SIGNIN:
				{
					// A connection already underway is waited out in WAIT_SIGNIN instead of
					// starting a second sign-in.
					if(NativeGooglePlay.isConnecting())
					{
						mStateAvailability = STATE_AVAILABILITY.WAIT_SIGNIN;
					}
					else if(NativeGooglePlay.isConnected())
					{
						OnCheckedAvailability(true);
					}
					else
					{	CallAlertView(ALERTVIEWTAG.GUIDE_SIGNIN);
						mStateAvailability = STATE_AVAILABILITY.WAIT_SELECT;
					}
				}break;
					
				// 連携確認結果
				case STATE_AVAILABILITY.WAIT_SELECT:
				{
					if(!isAlertViewActive(ALERTVIEWTAG.GUIDE_SIGNIN))
					{
						// Either flag ends the check with false. SignIn is called only when both
						// flags are false.
						bool isFinished   = CloudStorage.ACS.getConfirmResult();
						bool isCanceled   = CloudStorage.ACS.isCanceledConfirmDialog();
						if(isFinished || isCanceled)
						{
							Log("StateCheckAvailable : Sign in cancelled.");
							OnCheckedAvailability(false);
							
						}else{
							NativeGooglePlay.SignIn();
							mStateAvailability = STATE_AVAILABILITY.WAIT_SIGNIN;
						}
					}
				}break;

				// サインインを待つ
				case STATE_AVAILABILITY.WAIT_SIGNIN:
				{
					// The order of checks matters. isConnecting comes first, so an attempt still
					// in progress is never read as failed. A cancel is reported before the
					// connection is tested.
					if(NativeGooglePlay.isConnecting()){
						// 何もしない
					}
					else if(NativeGooglePlay.isSignInCancelled())
					{
						OnCheckedAvailability(false);
					}
					else if(NativeGooglePlay.isConnected())
					{
						OnCheckedAvailability(true);
					}
					else {
						// エラー
						if(NativeGooglePlay.hasSignInError()){
							// Each connection result has its own info dialog. SIGN_IN_REQUIRED
							// shares the network-error dialog, and any result not listed falls to
							// CONNECT_FAILED_ETC.
							var failureReason = NativeGooglePlay.GetSignInError();
							switch(failureReason.mConnectionResult) {
							case NativeGooglePlay.CONNECTION_RESULT.TIMEOUT:
								CallAlertView(ALERTVIEWTAG.CONNECT_FAILED_TIMEDOUT);
								break;
							case NativeGooglePlay.CONNECTION_RESULT.INVALID_ACCOUNT:
								CallAlertView(ALERTVIEWTAG.CONNECT_FAILED_INVALID_ACCOUNT);
								break;
							case NativeGooglePlay.CONNECTION_RESULT.SIGN_IN_REQUIRED:
							case NativeGooglePlay.CONNECTION_RESULT.NETWORK_ERROR:
								CallAlertView(ALERTVIEWTAG.CONNECT_FAILED_NETWORK_ERROR);
								break;
							case NativeGooglePlay.CONNECTION_RESULT.SERVICE_VERSION_UPDATE_REQUIRED:
								CallAlertView(ALERTVIEWTAG.CONNECT_FAILED_SERVICE_UPDATE_REQUIRED);
								break;
							case NativeGooglePlay.CONNECTION_RESULT.SERVICE_DISABLED:
								CallAlertView(ALERTVIEWTAG.CONNECT_FAILED_SERVICE_DISABLED);
								break;
							case NativeGooglePlay.CONNECTION_RESULT.SERVICE_MISSING:
								CallAlertView(ALERTVIEWTAG.CONNECT_FAILED_SERVICE_MISSING);
								break;
							default:
								CallAlertView(ALERTVIEWTAG.CONNECT_FAILED_ETC);
								break;
							}
						}else{
							// 意味わからん
							CallAlertView(ALERTVIEWTAG.CONNECT_FAILED_ETC);
						}
						// The failure is reported only after the dialog closes, in WAIT_CLOSE.
						mStateAvailability = STATE_AVAILABILITY.WAIT_CLOSE;
					}
				}break;

				// エラー出しおわるまで待つ
				case STATE_AVAILABILITY.WAIT_CLOSE:
				{
					// Only the connection-failure tags are waited on. Any other last tag ends the
					// check at once with false.
					bool next = false;
					switch(_LatestAlertView){
					case ALERTVIEWTAG.CONNECT_FAILED_TIMEDOUT:
					case ALERTVIEWTAG.CONNECT_FAILED_INVALID_ACCOUNT:
					case ALERTVIEWTAG.CONNECT_FAILED_NETWORK_ERROR:
					case ALERTVIEWTAG.CONNECT_FAILED_SERVICE_UPDATE_REQUIRED:
					case ALERTVIEWTAG.CONNECT_FAILED_SERVICE_DISABLED:
					case ALERTVIEWTAG.CONNECT_FAILED_SERVICE_MISSING:
					case ALERTVIEWTAG.CONNECT_FAILED_ETC:
						if(!isAlertViewActive(_LatestAlertView)){
							next = true;
						}
						break;
					default:
						Log("Impossible alertview detected.");
						next = true;
						break;
					}
					if(next){
						OnCheckedAvailability(false);
					}
				}break;
			default:
				LogError("StateCheckAvailable : Impossible State.");
				break;
			}
		}


		#region save
		protected override void StateSaveStart()
		{
			Log("save start!");
		
			// connected google play service?
			if(!NativeGooglePlay.isConnected()) {
				mLatestCloudStatus = CloudStorage.STATUS.UNKNOWN_ERROR;
				ChangeState(STATUS.SAVE_VIEW_ERROR);
				mResult = RESULT.ERROR;
				return;
			}
			// StateKey is set before RequestSave, so the request goes to slot mCloudFileIndex.
			CloudStorage.Instance.StateKey = (uint)mCloudFileIndex;
			CloudStorage.Instance.RequestSave(mCloudData);
			ChangeState(STATUS.SAVE_WRITE);
		}


		/// <summary>
		/// Returns at once until CloudStorage reports the save as finished, so this step repeats
		/// across calls.
		/// </summary>
		protected override void StateSaveWrite()
		{
			if(!CloudStorage.Instance.isSaveFinished())
			{
				return;
			}
		
			uint status	= CloudStorage.Instance.getStatus();
			// The status is stored before branching so StateSaveViewError can choose its dialog
			// from it.
			mLatestCloudStatus = (CloudStorage.STATUS)status;
			switch((CloudStorage.STATUS)status)
			{
			case CloudStorage.STATUS.OK:
				Log("Save completed.");
				ChangeState(STATUS.SAVE_VIEW_SUCCESS);
				mResult	= RESULT.OK;
				break;
			
			// A conflict leaves mResult untouched here. The conflict steps decide the result and
			// may send the flow back to SAVE_START.
			case CloudStorage.STATUS.CONFLICT:
				Log("Save conflicted.");
				mConflictType	= CONFLICT_TYPE.SAVE;
				ChangeState(STATUS.CONFLICT_START);
				break;
		
			// タイムアウトは fail判定.
			case CloudStorage.STATUS.TIMED_OUT:
				Log("Save timed out");
				// goto case lets a time-out log its own line and then share the generic error
				// handling.
				goto case CloudStorage.STATUS.SAVE_SIZE_EXCEEDED;
			case CloudStorage.STATUS.SAVE_SIZE_EXCEEDED:
			case CloudStorage.STATUS.NETWORK_ERROR:
			case CloudStorage.STATUS.INTERNAL_ERROR:
			case CloudStorage.STATUS.GOOGLE_DRIVE_ERROR:
			case CloudStorage.STATUS.UNKNOWN_ERROR:
				Log("Save error.");
				ChangeState(STATUS.SAVE_VIEW_ERROR);
				mResult	= RESULT.ERROR;
				break;
		
			default:
				// A status not listed above logs an error and leaves the state at SAVE_WRITE.
				LogError("Save: impossible state.");
				break;
			}
		}

		protected override void StateSaveViewSuccess()
		{
			CallAlertView(ALERTVIEWTAG.AFTER_UL_SUCCESS);
			ChangeState(STATUS.SAVE_VIEW_WAIT);
		}

		/// <summary>
		/// Starts from AFTER_UL_ERROR. For example, NETWORK_ERROR keeps that dialog, while
		/// GOOGLE_DRIVE_ERROR swaps in GOOGLEDRIVE_UNAVAILABLE.
		/// </summary>
		protected override void StateSaveViewError()
		{
			ALERTVIEWTAG tag = ALERTVIEWTAG.AFTER_UL_ERROR;
			switch(mLatestCloudStatus) {
			case CloudStorage.STATUS.GOOGLE_DRIVE_ERROR:
				tag = ALERTVIEWTAG.GOOGLEDRIVE_UNAVAILABLE;
				break;
			case CloudStorage.STATUS.UNKNOWN_ERROR:
				tag = ALERTVIEWTAG.FATAL_ERROR;
				break;
			default:
				break;
			}
			CallAlertView(tag);
			ChangeState(STATUS.SAVE_VIEW_WAIT);
		}

		/// <summary>
		/// OnSaved fires only once the result dialog is closed. An unexpected last tag skips the
		/// wait and fires it right away.
		/// </summary>
		protected override void StateSaveViewWait()
		{
			bool next = false;
			switch(_LatestAlertView){
			case ALERTVIEWTAG.AFTER_UL_SUCCESS:
			case ALERTVIEWTAG.AFTER_UL_ERROR:
			case ALERTVIEWTAG.GOOGLEDRIVE_UNAVAILABLE:
			case ALERTVIEWTAG.FATAL_ERROR:
				if(!isAlertViewActive(_LatestAlertView))
				{
					next = true;
				}
				break;
			default:
				Log("Impossible alertview detected.");
				next = true;
				break;
			}
			
			if(next){
				Log("Save view ok.");
				// IDLE is set before OnSaved, so a state change made inside the callback is not
				// undone by this step.
				ChangeState(STATUS.IDLE);
				OnSaved(mResult);
			}
		}
		#endregion save

		#region load
		protected override void StateLoadStart()
		{
			Log("load : load start!");
			// The slot is set from mCloudFileIndex before RequestLoad, the same way as for save,
			// and the flow then waits in LOAD_READ.
			CloudStorage.Instance.StateKey = (uint)mCloudFileIndex;
			CloudStorage.Instance.RequestLoad(mCloudData);
			ChangeState(STATUS.LOAD_READ);
		}

		protected override void StateLoadRead()
		{
			// Returns at once until the load has finished, so this step repeats across calls.
			if(!CloudStorage.Instance.isLoadFinished()) {
				return;
			}

			uint status	= CloudStorage.Instance.getStatus();
			mLatestCloudStatus = (CloudStorage.STATUS)status;
			switch((CloudStorage.STATUS)status)
			{
			case CloudStorage.STATUS.OK:
			{
				Log("load : load OK!");
				// The loaded data replaces mCloudData.mNativeData, which OnLoaded later hands to
				// the caller.
				NativeData loadedData = CloudStorage.ACS.getLoadedData();
				mCloudData.mNativeData = loadedData;
				ChangeState(STATUS.LOAD_VIEW_SUCCESS);
				mResult = RESULT.OK;
			}break;

			case CloudStorage.STATUS.CONFLICT:
			{
				Log("load : load conflict\n");
				mConflictType = CONFLICT_TYPE.LOAD;
				ChangeState(STATUS.CONFLICT_START);
			}break;
							
			// A missing file gets its own result, NOT_FOUND, and its own dialog instead of the
			// generic error.
			case CloudStorage.STATUS.DATA_NOT_EXIST:
			{
				Log("load : load data not exist\n");
				ChangeState(STATUS.LOAD_VIEW_ERROR_FILENOTFOUND);
				mResult = RESULT.NOT_FOUND;
			}break;
							
			case CloudStorage.STATUS.TIMED_OUT:
				Log("Load timed out");
				goto case CloudStorage.STATUS.SAVE_SIZE_EXCEEDED;
			case CloudStorage.STATUS.SAVE_SIZE_EXCEEDED:
			case CloudStorage.STATUS.NETWORK_ERROR:
			case CloudStorage.STATUS.INTERNAL_ERROR:
			case CloudStorage.STATUS.GOOGLE_DRIVE_ERROR:
			case CloudStorage.STATUS.UNKNOWN_ERROR:
			{
				// The log shows the status as a number here, not as its name.
				Log("load : load error " + status);
				ChangeState(STATUS.LOAD_VIEW_ERROR_ETC);
				mResult = RESULT.ERROR;
			}break;
				
			default:
				LogError("load : Fatal error");
				break;
			}
		}
		
		protected override void StateLoadViewSuccess()
		{
			CallAlertView(ALERTVIEWTAG.AFTER_DL_SUCCESS);
			ChangeState(STATUS.LOAD_VIEW_WAIT);
		}
		

		protected override void StateLoadViewErrorFileNotFound()
		{
			CallAlertView(ALERTVIEWTAG.AFTER_DL_ERROR_FILENOTFOUND);
			ChangeState(STATUS.LOAD_VIEW_WAIT);
		}

		protected override void StateLoadViewErrorEtc()
		{
			// Same choice as for save, starting from AFTER_DL_ERROR_ETC.
			ALERTVIEWTAG tag = ALERTVIEWTAG.AFTER_DL_ERROR_ETC;
			switch(mLatestCloudStatus) {
			case CloudStorage.STATUS.GOOGLE_DRIVE_ERROR:
				tag = ALERTVIEWTAG.GOOGLEDRIVE_UNAVAILABLE;
				break;
			case CloudStorage.STATUS.UNKNOWN_ERROR:
				tag = ALERTVIEWTAG.FATAL_ERROR;
				break;
			default:
				break;
			}
			CallAlertView(tag);
			ChangeState(STATUS.LOAD_VIEW_WAIT);
		}
		
		/// <summary>
		/// OnLoaded receives mCloudData.mNativeData on every path. This step only replaces it in
		/// the OK branch of StateLoadRead.
		/// </summary>
		protected override void StateLoadViewWait()
		{
			bool next = false;
			switch(_LatestAlertView){
			case ALERTVIEWTAG.AFTER_DL_SUCCESS:
			case ALERTVIEWTAG.AFTER_DL_ERROR_FILENOTFOUND:
			case ALERTVIEWTAG.AFTER_DL_ERROR_ETC:
			case ALERTVIEWTAG.GOOGLEDRIVE_UNAVAILABLE:
			case ALERTVIEWTAG.FATAL_ERROR:
				if(!isAlertViewActive(_LatestAlertView))
				{
					next = true;
				}
				break;
			default:
				Log("Impossible alertview detected.");
				next = true;
				break;
			}
			
			if(next){
				Log("load view ok.");
				ChangeState(STATUS.IDLE);
				OnLoaded(mResult, mCloudData.mNativeData);
			}
		}
		#endregion

		#region conflict
		// コンフリクトバージョンのロード開始
		protected override void StateConflictStart()
		{
			Log("conflict : start");
			// The list is cleared before the request so versions from an earlier conflict are not
			// shown again.
			mCloudVersions.Clear();
			CloudStorage.Instance.RequestLoadConflictVersions(mCloudVersions);
			ChangeState(STATUS.CONFLICT_RESOLVE);
		}

		// コンフリクトバージョンのロード真っ最中
		protected override void StateConflictResolve()
		{
			// Returns at once until the version load has finished.
			if(!CloudStorage.Instance.isLoadConflictVersionsFinished()) {
				return;
			}

			uint status	= CloudStorage.Instance.getStatus();
			Log("conflict : resolve status = " + (CloudStorage.STATUS)status);

			switch((CloudStorage.STATUS)status)
			{
			case CloudStorage.STATUS.OK:
			{
				Log("conflict : num = " + mCloudVersions.Count);
				
				List<string> itemArray = new List<string>();
				int count = mCloudVersions.Count;
				
				// For a save, the local data is added as an extra last item. For example, two
				// server versions on a save give count 3: items 0 and 1 come from mCloudVersions
				// and item 2 from mCloudData. The same case on a load gives 2.
				if(mConflictType == CONFLICT_TYPE.SAVE) {
					count++; // セーブの時はクラウドデータに自分のデータを混ぜる
				}
				
				for(int i = 0; i < count; ++i)
				{
					CloudData cloudData = null;
					if(i >= mCloudVersions.Count && mConflictType == CONFLICT_TYPE.SAVE){
						cloudData = mCloudData;
					}
					else if(cloudData == null) {
						cloudData = mCloudVersions[i].getCloudData();
					}
					
					// Each item shows the model text and the last-modified time on two lines.
					itemArray.Add(cloudData.getModel() + System.Environment.NewLine + cloudData.getLastModifiedTime());
					
					Log("Item " + i + " = " + itemArray[i]);
				}

				AlertText msg = GetMessage(ALERTVIEWTAG.CONFLICT);
				string title = msg.message;
				string posi	 = msg.positive;
				string nega  = msg.negative;

				// Reuses the select dialog, with the CONFLICT message as its title and count as
				// the number of items.
				CloudStorage.ACS.showSelectCancelableDialog(title, posi, nega, itemArray.ToArray(), (uint)count);
				ChangeState(STATUS.CONFLICT_WAIT);
			}break;
			
			// A failed version load logs, shows the conflict error dialog and then ends the
			// operation.
			case CloudStorage.STATUS.INTERNAL_ERROR:
				Log("[sAppCloudStorage] conflict : Load versions is failed.");
				ChangeState(STATUS.CONFLICT_VIEW_ERROR);
				mResult = RESULT.CONFLICT_ERROR;
				break;
			
			default:
				LogError("conflict : Fatal error");
				break;
			}
		}
		
		// ユーザー待ち
		protected override void StateConflictWait()
		{
			// Waits until the player has closed the version list.
			if(!CloudStorage.ACS.isDissmissedSelectCancelableDialog()) {
				return;
			}

			// A cancel ends the whole operation with ERROR. The state goes to IDLE first, then
			// OnSaved or OnLoaded is chosen by mConflictType.
			bool isCancel = (CloudStorage.ACS.getSelectCancelableSelectedButton() != 1);
			if(isCancel) {
				ChangeState(STATUS.IDLE);
				mResult = RESULT.ERROR;
				switch(mConflictType)
				{
				case CONFLICT_TYPE.SAVE:
					OnSaved(mResult);
					break;
				case CONFLICT_TYPE.LOAD:
					OnLoaded(mResult, mCloudData.mNativeData);
					break;
				default:
					Log("conflict : Unknown conflict type. [" + mConflictType + "]");
					break;
				}
				return;
			}

			int selectedNum = CloudStorage.ACS.getSelectCancelableSelectedNum();
			Log("conflict : seletedNum = " + selectedNum);

			// Only indexes 0 to 2 are accepted. Any other index goes back to CONFLICT_RESOLVE,
			// which builds and shows the list again.
			if(selectedNum < 0 || 3 <= selectedNum) {
				ChangeState(STATUS.CONFLICT_RESOLVE);
				return;
			}

			// The raw index is stored as CONFLICT_LOCATION before it is folded, so
			// StateConflictFinish can see which item was picked.
			mConflictLocation = (CONFLICT_LOCATION)selectedNum;

			// Index 2 is folded to 1, and only index 1 sets the server-version flag. For example,
			// picking 0 adopts mCloudVersions[0] with the flag false; picking 2 adopts
			// mCloudVersions[1] with the flag true.
			selectedNum = selectedNum == 2 ? 1 : selectedNum;
			CloudStorage.ACS.setUseServerVersion(selectedNum == 1);

			// With no versions loaded nothing is resolved, but the step still moves on to
			// CONFLICT_RESOLVING.
			if(mCloudVersions.Count > 0)
			{
				CloudVersion adoptedVersion = mCloudVersions[selectedNum];
				Log("conflict : AdoptedVersion: Version[" + selectedNum + "]");
				
				CloudData cloudDataTmp = adoptedVersion.getCloudData();
				Log("--------------------------- Data[" + adoptedVersion.getStateKey() +"]          = " + cloudDataTmp.getData());
				Log("--------------------------- DataSize         = " + cloudDataTmp.getDataSize());
				Log("--------------------------- LastModifiedTime = " + cloudDataTmp.getLastModifiedTime());
				
				// おバージョンで上書きするのでマージ不要
				CloudStorage.Instance.ResolveConflict(adoptedVersion);
			}
			ChangeState(STATUS.CONFLICT_RESOLVING);
		}

		/// <summary>
		/// Returns until the resolve has finished. A resolve marked as failed is turned into
		/// CONFLICT, so it shows the conflict error dialog instead of finishing.
		/// </summary>
		protected override void StateConflictResolving()
		{
			if(!CloudStorage.Instance.isResolveConflictFinished()) {
				return;
			}
			
			uint status	= CloudStorage.Instance.getStatus();
			if(CloudStorage.ACS.isResolveConflictFailed()) {
				status = (uint)CloudStorage.STATUS.CONFLICT;
			}
			switch((CloudStorage.STATUS)status)
			{
			case CloudStorage.STATUS.OK:
			{
				Log("conflict : resolve conflict!\n");
				ChangeState(STATUS.CONFLICT_FINISH);
			}break;
			
			case CloudStorage.STATUS.CONFLICT:
			{
				Log("conflict : conflict resolve failed.\n");
				ChangeState(STATUS.CONFLICT_VIEW_ERROR);
				mResult = RESULT.CONFLICT_ERROR;
			}break;
			
			// Any other status only logs, and the state stays at CONFLICT_RESOLVING.
			default:
				Log("conflict : Fatal error");
				break;
				
			}
		}
				
		/// <summary>
		/// For a save, LOCAL_01 restarts the save. Any other pick counts as done with OK and shows
		/// the upload success dialog. A load always starts over at LOAD_START.
		/// </summary>
		protected override void StateConflictFinish()
		{
			switch(mConflictType)
			{
			case CONFLICT_TYPE.SAVE:
				if(mConflictLocation == CONFLICT_LOCATION.LOCAL_01) {
					Log("conflict : restart save.");
					ChangeState(STATUS.SAVE_START);
				}else{
					mResult = RESULT.OK;
					ChangeState(STATUS.SAVE_VIEW_SUCCESS);
				}
				break;
			case CONFLICT_TYPE.LOAD:
				Log("conflict : restar load.");
				ChangeState(STATUS.LOAD_START);
				break;
			default:
				Log("conflict : Unknown conflict type. [" + mConflictType + "]");
				break;
			}
			// Cleared so a later conflict starts with no pick.
			mConflictLocation = CONFLICT_LOCATION.NONE;
		}
		
		protected override void StateConflictViewError()
		{
			CallAlertView(ALERTVIEWTAG.CONFLICT_ERROR);
			ChangeState(STATUS.CONFLICT_VIEW_WAIT);
		}
		
		protected override void StateConflictViewWait()
		{
			// Once the CONFLICT_ERROR dialog closes, reports CONFLICT_ERROR through the callback
			// that matches mConflictType.
			if(!isAlertViewActive(ALERTVIEWTAG.CONFLICT_ERROR))
			{
				switch(mConflictType)
				{
				case CONFLICT_TYPE.SAVE:
					OnSaved(mResult);
					break;
				case CONFLICT_TYPE.LOAD:
					OnLoaded(mResult, mCloudData.mNativeData);
					break;
				default:
					Log("conflict : Unknown conflict type. [" + mConflictType + "]");
					break;
				}
				ChangeState(STATUS.IDLE);
			}
		}
		#endregion



		public override void BeginCheckAvailable (System.Action<bool> ev = null)
		{
			// Calls the base first, then arms the sub-state so StateCheckAvailable begins at
			// CHECK_SIGNIN.
			base.BeginCheckAvailable (ev);
			mStateAvailability = STATE_AVAILABILITY.CHECK_SIGNIN;
		}



		public override void CallAlertView(ALERTVIEWTAG tag){
			CallAlertViewAndroid(tag);
		}
		public void CallAlertViewAndroid(ALERTVIEWTAG tag){
			// The tag is recorded before anything is shown, even when the dialog type is INVALID
			// and nothing appears.
			_LatestAlertView = tag;
			
			AlertText msg  = GetMessage(tag);
			string title = msg.title;
			string text  = msg.message;
			string posi	 = msg.positive;
			string nega  = msg.negative;
			
			DIALOG_TYPE type = GetDialogType(tag);
			switch(type)
			{
			case DIALOG_TYPE.INFO:
				CloudStorage.ACS.showInfoDialog(text, title, posi);
				break;
			
			case DIALOG_TYPE.SELECT:
				// The select dialog always gets exactly two items, other1 and other2, which is why
				// StateSelectAction accepts only indexes 0 and 1.
				string[] items = { msg.other1, msg.other2 };
				CloudStorage.ACS.showSelectCancelableDialog(text, posi, nega, items, (uint)items.Length);
				break;
			
			case DIALOG_TYPE.CONFIRM:
				CloudStorage.ACS.showConfirmDialog(text, title, posi, nega);
				break;
			
			default:
				LogError("callAlertView type not exist. = " + tag.ToString());
				break;
			}
		}
		
		
		/// <summary>
		/// ダイアログの種類を判別する;
		/// </summary>
		/// <returns>The dialog type.</returns>
		/// <param name="tag">Tag.</param>
		public DIALOG_TYPE GetDialogType(ALERTVIEWTAG tag)
		{
			
			switch(tag)
			{
			case ALERTVIEWTAG.CONNECT_FAILED_TIMEDOUT:
			case ALERTVIEWTAG.CONNECT_FAILED_INVALID_ACCOUNT:
			case ALERTVIEWTAG.CONNECT_FAILED_NETWORK_ERROR:
			case ALERTVIEWTAG.CONNECT_FAILED_SERVICE_UPDATE_REQUIRED:
			case ALERTVIEWTAG.CONNECT_FAILED_SERVICE_DISABLED:
			case ALERTVIEWTAG.CONNECT_FAILED_SERVICE_MISSING:
			case ALERTVIEWTAG.CONNECT_FAILED_ETC:
			case ALERTVIEWTAG.CLOUD_UNAVAILABLE:
			case ALERTVIEWTAG.AFTER_UL_SUCCESS:
			case ALERTVIEWTAG.AFTER_DL_SUCCESS:
			case ALERTVIEWTAG.AFTER_UL_ERROR:
			case ALERTVIEWTAG.AFTER_DL_ERROR_FILENOTFOUND:
			case ALERTVIEWTAG.AFTER_DL_ERROR_ETC:
			case ALERTVIEWTAG.CONFLICT_ERROR:
			case ALERTVIEWTAG.GOOGLEDRIVE_UNAVAILABLE:
			case ALERTVIEWTAG.FATAL_ERROR:
				return DIALOG_TYPE.INFO;
				
			case ALERTVIEWTAG.SELECTACTION:
				return DIALOG_TYPE.SELECT;
				
			case ALERTVIEWTAG.GUIDE_SIGNIN:
			case ALERTVIEWTAG.BEFORE_UL:
			case ALERTVIEWTAG.BEFORE_DL:
				return DIALOG_TYPE.CONFIRM;
				
			default:
				LogError("callAlertView type not exist. = " + tag.ToString());
				return DIALOG_TYPE.INVALID;
			}
		}
		
		
		/// <summary>
		/// アラートダイアログがアクティブかを調べる
		/// </summary>
		/// <returns>
		/// 引き数に合ったダイアログがアクティブならtrue
		/// 合ったダイアログが閉じられたらfalse
		/// </returns>
		/// <param name="tag">Tag.</param>
		public override bool isAlertViewActive(ALERTVIEWTAG tag)
		{
			// An INVALID type counts as not active, so a wait on an unknown tag ends at once.
			bool resultActive = false;
			
			// Activity is judged per dialog type, not per tag, so two tags of the same type share
			// one dismissed flag.
			DIALOG_TYPE type = GetDialogType(tag);
			switch(type)
			{
			case DIALOG_TYPE.INFO:
				if(!CloudStorage.ACS.isDissmissedInfoDialog())
				{
					resultActive = true;
				}
				break;
				
			case DIALOG_TYPE.SELECT:
				if(!CloudStorage.ACS.isDissmissedSelectCancelableDialog())
				{
					resultActive = true;
				}
				break;
				
			case DIALOG_TYPE.CONFIRM:
				if(!CloudStorage.ACS.isDissmissedConfirmDialog())
				{
					resultActive = true;
				}
				break;
				
			default:
				break;
			}

			return resultActive;
		}
		
		/// <summary>
		/// 押されたボタンのindexを返す
		/// 無効な値は9999
		/// </summary>
		/// <returns>The button index.</returns>
		public override uint GetButtonIndex()
		{			
			// Reads the native selected number and caches it in mButtonIndex until
			// ResetButtonIndex is called.
			mButtonIndex = (uint)CloudStorage.ACS.getSelectedNum();
			return mButtonIndex;
		}
		
		public override void ResetButtonIndex()
		{
			mButtonIndex = 9999;
		}

		#region Callback
		
		protected override void OnCheckedAvailability(bool result)
		{
			// The base callback runs first. Then both the outer state and the sub-state go idle,
			// so the check can be started again.
			base.OnCheckedAvailability (result);
			ChangeState(STATUS.IDLE);

			mStateAvailability = STATE_AVAILABILITY.IDLE;
		}
		#endregion

		
		
	}
}
