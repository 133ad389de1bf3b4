using System;
using Assets.Scripts.Localization;
using UnityEngine;

namespace Assets.Scripts.Mono
{
    // Waits for the metadata request that NetworkInitializer starts: the launchers need ServerDirectory.CurrentFarm.
    public class NetworkInitializationFlowStep : GameFlowStep
    {
        [SerializeField]
        private NetworkInitializer _networkInitializer;

        void OnEnable()
        {
            StepMessage(Strings.Get(StringID.INFO_MSG_INITIALIZING_NETWORK));
            _networkInitializer.StatusUpdated += StatusUpdatedHandler;

            MetadataRequestStatus status = _networkInitializer.Status;
            if (status == MetadataRequestStatus.SUCCESS)
            {
                NotifyStepComplete();
            }
            else if (status != MetadataRequestStatus.UNDEFINED)
            {
                // The flow restarts after a failure: ask again. A success comes back through StatusUpdated once
                // NetworkInitializer has set the services up; the same failure twice does not, so it is heard here.
                BuildInfo.MetadataRequestCompleted += RetryCompletedHandler;
                BuildInfo.RequestMetadata();
            }
        }

        void OnDisable()
        {
            _networkInitializer.StatusUpdated -= StatusUpdatedHandler;
            BuildInfo.MetadataRequestCompleted -= RetryCompletedHandler;
        }

        private void StatusUpdatedHandler(object sender, EventArgs e)
        {
            MetadataRequestStatus status = _networkInitializer.Status;
            if (status == MetadataRequestStatus.SUCCESS)
            {
                NotifyStepComplete();
            }
            else
            {
                NotifyMetadataFailure(status);
            }
        }

        private void RetryCompletedHandler(MetadataRequestStatus status)
        {
            BuildInfo.MetadataRequestCompleted -= RetryCompletedHandler;
            if (status != MetadataRequestStatus.SUCCESS)
            {
                NotifyMetadataFailure(status);
            }
        }

        private void NotifyMetadataFailure(MetadataRequestStatus status)
        {
            NotifyStepFailure(Strings.GetMetadataRequestStatusLocErrorMessage(status, BuildInfo.VERSION, BuildInfo.REGION));
        }
    }
}
