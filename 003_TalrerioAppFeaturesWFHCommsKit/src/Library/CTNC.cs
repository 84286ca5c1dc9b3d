/*
 * Keeps one shared registry of noise-cleaning sessions, each tied to a capture and render endpoint
 * pair and a native handle. Start opens a session through CTNCLibrary for every capture-render
 * pairing not yet held. Stop closes and drops every session that touches a named endpoint.
 * Instance assigns a CTNCLibrary, and the settable property lets another ICTNCLibrary take its
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.App.Features.WFHCommsKit.Library
{
    public class CTNC
    {
        private static readonly object padlock = new object();
        private static CTNC instance = null;
        /// <summary>
        /// One entry per opened pairing; Start checks it first, so a pair already stored is not
        /// opened again.
        /// </summary>
        private List<CTNCSet> CTNCSetList = new List<CTNCSet>();

        public static CTNC Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each building one.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            CTNC newInstance = new CTNC();

                            // Set before the instance is published so no caller gets the instance
                            // before its library is assigned.
                            newInstance.CTNCLibrary = new CTNCLibrary();
                            instance = newInstance;
                        }
                    }
                }

                return instance;
            }
        }

        public ICTNCLibrary CTNCLibrary { get; set; }

        public void Start(List<string> captureEndpointIds, List<string> renderEndpointIds)
        {
            List<string> captureEndpointIdList = captureEndpointIds.ToList();
            List<string> renderEndpointIdList = renderEndpointIds.ToList();


            // Each stored id appears once here, since grouping yields one group per key, so new
            // endpoints are also paired with existing ones. Example: with (A,X) stored,
            // Start([B],[Y]) tries B-Y, B-X and A-Y, and skips A-X.
            captureEndpointIdList.AddRange(CTNCSetList.GroupBy(p => p.CaptureEndpointId).Distinct().Select(g => g.Key).ToList());
            renderEndpointIdList.AddRange(CTNCSetList.GroupBy(p => p.RenderEndpointId).Distinct().Select(g => g.Key).ToList());

            foreach (var capture in captureEndpointIdList)
            {
                foreach (var render in renderEndpointIdList)
                {


                    if (!CTNCSetList.Any(p => p.CaptureEndpointId == capture && p.RenderEndpointId == render))
                    {
                        IntPtr handle = CTNCLibrary.Open(capture, render);

                        // Open returns IntPtr.Zero on failure; that pairing is not stored, so a
                        // later Start tries it again.
                        if (handle != IntPtr.Zero)
                        {
                            CTNCSetList.Add(new CTNCSet(capture, render, handle));
                        }
                    }
                }
            }
        }

        public void Stop(List<string> captureEndpointIds, List<string> renderEndpointIds)
        {

            //Stop capture
            foreach (var capture in captureEndpointIds)
            {
                // ToList takes a snapshot, so entries can be removed from CTNCSetList inside the
                // loop without breaking its enumeration.
                foreach (var nCTNCSet in CTNCSetList.Where(p => p.CaptureEndpointId == capture).ToList())
                {
                    CTNCLibrary.Close(nCTNCSet.Handle);
                    CTNCSetList.Remove(nCTNCSet);
                }
            }

            // Sets already removed by the capture pass are no longer in the list here, so none is
            // closed twice; each set is removed whatever Close returns.
            foreach (var render in renderEndpointIds)
            {
                //Stop Render
                foreach (var nCTNCSet in CTNCSetList.Where(p => p.RenderEndpointId == render).ToList())
                {
                    CTNCLibrary.Close(nCTNCSet.Handle);
                    CTNCSetList.Remove(nCTNCSet);
                }
            }

        }
    }
}
