/*
 * Tests SoundCoreObject over SoundCoreStandIn, an in-memory engine. Bind registers one CMSS3D
 * float parameter, injects the engine into both private engine fields and only then runs the
 * private initialization, which has to see those fields already set. The tests read and write that
 * parameter through the control-id methods and check when engine events reach the callback
 * handler.
 */
using System.Reflection;
using Talrerio.SBConnect2.AE9.Library;
using VellaZa;
using VellaZa.SoundCore;
using Xunit;

namespace Talrerio.SBConnect2.AE9.Tests
{
    public class SoundCoreObjectTests
    {
        private const string Endpoint = "{0.0.1.00000000}.{ae9}";
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly SoundCoreStandIn engine = new SoundCoreStandIn();

        // The panel creates the engine over COM by CLSID; the stand-in goes through the same binding.
        private SoundCoreObject Bind()
        {
            // Only the CMSS3D value parameter is registered, starting at 0.25, which is why the
            // THX surround value is found below and the surround mode is not.
            engine.AddContext((_etContext)1, _etFeature.efxCMSS3D);
            engine.AddParam(_etFeature.efxCMSS3D, (uint)_etParamCMSS3D.eCMSS3DValue,
                new _stParamValue { paramType = _etParamType.eFLOAT, paramVal = new _utParamValue { floatVal = 0.25f } });
            var core = new SoundCoreObject("", Endpoint);
            // The same object serves as both manager and control, so a value written through one
            // is read back through the other.
            typeof(SoundCoreObject).GetField("scMgr", Private).SetValue(core, engine);
            typeof(SoundCoreObject).GetField("scCtrl", Private).SetValue(core, engine);
            typeof(SoundCoreObject).GetMethod("InitializeSoundCore", Private).Invoke(core, null);
            return core;
        }

        [Fact]
        public void FeatureParameterIsReadAndWrittenThroughTheEngine()
        {
            SoundCoreObject core = Bind();
            Assert.True(core.IsInitialized);
            // Initialization passes the endpoint id given to the constructor on to the engine.
            Assert.Equal(Endpoint, engine.EndpointId);
            Assert.True(core.HasMalcolmControlID(MalcolmControlID.THXSurroundValue));
            Assert.False(core.HasMalcolmControlID(MalcolmControlID.THXSurroundMode));

            float value;
            Assert.True(core.GetParamFloat(MalcolmControlID.THXSurroundValue, out value));
            Assert.Equal(0.25f, value);
            Assert.True(core.SetParamFloat(MalcolmControlID.THXSurroundValue, 0.75f));
            Assert.True(core.GetParamFloat(MalcolmControlID.THXSurroundValue, out value));
            Assert.Equal(0.75f, value);

            // A DWORD value is not read back as a float.
            Assert.True(core.SetParamInt(MalcolmControlID.THXSurroundValue, 3));
            Assert.False(core.GetParamFloat(MalcolmControlID.THXSurroundValue, out value));
        }

        [Fact]
        public void EngineEventReachesTheHandlerUnlessControlIsNotPermitted()
        {
            SoundCoreObject core = Bind();
            string endpoint = null;
            _stEventInfo received = default(_stEventInfo);
            // The handler receives the endpoint id and the engine's event info, which names the
            // feature and parameter that changed.
            core.evtSoundCoreCallbackHandler = (id, info) => { endpoint = id; received = info; };

            core.SetParamFloat(MalcolmControlID.THXSurroundValue, 0.5f);
            Assert.Equal(Endpoint, endpoint);
            Assert.Equal(_etFeature.efxCMSS3D, received.eventData.callbackParam.featureId);
            Assert.Equal((uint)_etParamCMSS3D.eCMSS3DValue, received.eventData.callbackParam.paramId);

            endpoint = null;
            // Once control is not permitted, the same kind of write raises no callback, so
            // endpoint stays null.
            core.DeviceControlPermitted = false;
            core.SetParamFloat(MalcolmControlID.THXSurroundValue, 0.6f);
            Assert.Null(endpoint);
        }
    }
}
