/*
 * On iPhone, waits until the blackboard reports that the cloud load has finished and the inherited
 * social authentication is done, then picks account credentials once and marks the account as
 * selected on the blackboard. Credentials are picked in a fixed order. Existing cloud account data
 * or a saved PlayerPrefs login flag leave AccountInfo untouched. Otherwise an authenticated social
 * user gives Game Center credentials, and anything else gives generic credentials from the
 * device's unique identifier. On other platforms the node succeeds at once.
 */
using System;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using UnityEngine;


namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class IOSAccountDetailsBehaviourTreeNode : WaitForAccountDetailsBehaviourTreeNode
	{
		/// <summary>
		/// Latches to true once the blackboard reports the cloud load finished, so the blackboard
		/// value is not read again after that.
		/// </summary>
		private Boolean			_iCloudStuffDone;

		public IOSAccountDetailsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float socialTimeout)
			:base(manager, socialTimeout)
		{
   
		}

		/// <summary>
		/// Runs synchronously and sets _AccountDetectionDone in every branch, so InnerUpdate can
		/// return success in the same tick that calls it.
		/// </summary>
		private void RetrieveAppLoginCredentials()
		{
			Logger.LogUi(LogLevel.INFO, "++++++++++++++ Do Cloud AccountDetection... ++++++++++++++");

			if ((bool)_manager.GetValueFromBlackboard("load_cloud_has_account_data")) //if we have account data to retrieve using Cloud, do no more
			{
				Logger.LogUi(LogLevel.INFO, "++++++++++++++ _iCloudHasAccountData ++++++++++++++");
			}

			else if (PlayerPrefs.HasKey("KotR-pp-HasLoginData"))
			{
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX has playerpref account data XXXXXXXXXXXXXXXXXX");
			}

			else
			{
				// use Game Center data, if we have all the data from game center and its not default data for unity editor use '"lerpz"'
				Boolean createDefaultGenericAccount = false;

				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX _SocialAuthenticateSuccess:" + _SocialAuthenticateSuccess);
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Social.localUser.authenticated:" + UnityEngine.Social.localUser.authenticated);
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Social.localUser.userName:" + UnityEngine.Social.localUser.userName.ToLower());

				// Both the node's own flag and the live Social state must be true; a failed or
				// missing login falls through to the generic account below.
				if (_SocialAuthenticateSuccess && UnityEngine.Social.localUser.authenticated)
				{
					if (!UnityEngine.Social.localUser.userName.ToLower().Equals("lerpz"))
					{
						Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Creating new account info using Social id XXXXXXXXXXXXXXXXXX");
						// The social id is used both as the login id and as the input to
						// CreateEncriptedPass.
						_manager.AccountInfo.SetGameCenterCredentials(Social.localUser.id, 0, Social.localUser.userName, GetChannelAquisitionPartnerName(), GetPublishChannelName(), GetChannelAquisitionPartnerID(), CreateEncriptedPass(Social.localUser.id), GetClientPlatformIDForDigitPlatformAPI());

					}
					else
					{
						Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX lerpz was authenticated XXXXXXXXXXXXXXXXXX");
						createDefaultGenericAccount = true;
					}
				}
				else
				{
					Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX NO localUser socially authenticated XXXXXXXXXXXXXXXXXX");
					createDefaultGenericAccount = true;
				}

				if (createDefaultGenericAccount)
				{
					Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Creating new account info unique unity ID XXXXXXXXXXXXXXXXXX");
					// Uses the device identifier in place of a social id, with an empty user name
					// and the apple login source.
					_manager.AccountInfo.SetGenericCredentialsForMobile(SystemInfo.deviceUniqueIdentifier, 0, string.Empty,  GetChannelAquisitionPartnerName(), GetPublishChannelName(), GetChannelAquisitionPartnerID(), CreateEncriptedPass(SystemInfo.deviceUniqueIdentifier), GetClientPlatformIDForDigitPlatformAPI(), Model.Platform.UserAccount.LoginSources.apple);
				}
			}

			_AccountDetectionDone = true;
		}

		override protected BehaviourState InnerUpdate()
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if (!_AccountDetectionInProgress)
				{
					if (!_iCloudStuffDone)
					{
						_iCloudStuffDone = (bool)_manager.GetValueFromBlackboard("load_cloud_finished");
					}

					// Once this flag is true, the block above no longer runs, so credentials are
					// retrieved only once.
					_AccountDetectionInProgress = _iCloudStuffDone && _SocialAuthenticateDone;

					if (_AccountDetectionInProgress)
					{
						_manager.SetBlackboardValue("load_show_new_if_no_master_session", null, true);
						RetrieveAppLoginCredentials();
					}
				}

				if (!_AccountDetectionDone)
				{
					return BehaviourState.BTN_RUNNING;
				}

				_manager.SetBlackboardValue("load_account_selected", null, true);
				return BehaviourState.BTN_SUCCESS;
			}
			else
			{
				return BehaviourState.BTN_SUCCESS;
			}
		}

		/// <summary>
		/// Clears nothing, so _iCloudStuffDone keeps its value across a reset.
		/// </summary>
		override protected void InnerReset()
		{
		}

	}
}
