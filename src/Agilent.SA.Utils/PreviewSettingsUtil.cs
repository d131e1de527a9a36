/*
 * Builds and runs preview-settings physics requests, of which only the IQPairs kind is handled.
 */
using Agilent.Physics;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SAPhysics.IQPairs;

namespace Agilent.SA.Utils
{
    public class PreviewSettingsUtil
    {
        public class Requests
        {
            public const string IQPairs = "IQPairs";
        }  
        
        public static PhysicsRequest GetRequest(string requestType)
        {
            // Only a debug assertion; whatever requestType holds, the factory is always asked for
            // an IQPairs request.
            AssertUtil.DebugAssert("Request Type Verification", requestType == PreviewSettingsUtil.Requests.IQPairs, "Only IQPairsRequest is supported at this time");
            IPhysicsRequestFactories factories = InstrumentServiceProvider.GetService<IPhysicsRequestFactories>();
            // These casts throw InvalidCastException if the service's factory or the constructed
            // request are of other types.
            PhysicsRequestFactory factory = (PhysicsRequestFactory)factories.SAPhysicsRequestFactory;
            IQPairsRequest previewSettingsRequest = (IQPairsRequest)factory.ConstructRequest(PreviewSettingsUtil.Requests.IQPairs);

            AssertUtil.DebugAssert("Request Invalid", requestType != null, "Request is null");

            return previewSettingsRequest;

        }
        public static PhysicsResultEventArgs RunPreviewSettings(string requestType, PhysicsRequest inputRequest)
        {
            AssertUtil.DebugAssert("Request Type Verification", requestType == PreviewSettingsUtil.Requests.IQPairs, "Only IQPairsRequest is supported at this time");
            // The as-cast yields null for a non-IQPairs request; only a debug assertion guards the
            // call below.
            IQPairsRequest Request = inputRequest as IQPairsRequest;
            AssertUtil.DebugAssert("InputRequest Check", Request != null, "InputRequest is not valid");

            // Returned as PhysicsResultEventArgs, so CompleteEventArgs converts to it implicitly.
            CompleteEventArgs resultEventArgs = Request.PreviewSettings();

            return resultEventArgs;


        }
    }


}
