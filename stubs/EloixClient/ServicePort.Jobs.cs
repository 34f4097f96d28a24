// Stand-in for the index server: the service calls on server jobs and registered functions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        /// <summary>Starts a job that copies each start tree below copyOptions.newParentId; the first copy takes targetName.</summary>
        public JobState processTrees(NavigationInfo navInfo, ProcessInfo procInfo)
        {
            CopyOptions co = procInfo.procCopyElements.copyOptions;
            string jobGuid = Guid.NewGuid().ToString("B").ToUpper();
            Task job;
            lock (server.sync)
            {
                Sord target = server.getSord(co.newParentId.ToString());
                List<Sord> starts = navInfo.startIDs.Select(server.getSord).ToList();
                job = Task.Run(() =>
                {
                    lock (server.sync)
                        foreach (Sord start in starts)
                            copyTree(start, target, start == starts[0] ? co.targetName : null, co.keepOriginalPermissions);
                });
                server.jobs[jobGuid] = job;
            }
            return new JobState { jobGuid = jobGuid, jobRunning = !job.IsCompleted };
        }

        /// <summary>
        /// fullInfo and detailedInfo are not read here, so the state carries only the job guid and
        /// whether the job is still running, where the index server can also report progress and
        /// error details.
        /// </summary>
        public JobState queryJobState(string jobGuid, bool waitForJob, bool fullInfo, bool detailedInfo)
        {
            Task job;
            lock (server.sync)
            {
                if (jobGuid == null || !server.jobs.TryGetValue(jobGuid, out job))
                    throw new IXException("Job not found: " + jobGuid);
            }
            if (waitForJob)
                job.Wait();
            return new JobState { jobGuid = jobGuid, jobRunning = !job.IsCompleted };
        }

        /// <summary>The registered functions of the server; an unknown name is refused.</summary>
        public string executeRegisteredFunctionString(string functionName, string args)
        {
            // Only this one function name is known here, while the index server calls whatever
            // functions are registered with it.
            switch (functionName)
            {
                case "RF_sol_recruiting_function_CreateCandidateHeadless":
                    return createCandidate(JObject.Parse(args));
                default:
                    throw new IXException("Registered function not found: " + functionName);
            }
        }

        private void copyTree(Sord source, Sord parent, string name, bool keepPermissions)
        {
            List<Sord> children = server.sords.Values.Where(x => x.parentId == source.id && !x.deleted).ToList();
            Sord c = IXServer.copy(source);
            c.id = server.nextId++;
            c.guid = IXServer.newGuid();
            c.parentId = parent.id;
            c.name = name ?? source.name;
            c.IDateIso = IXServer.isoNow();
            c.ownerId = userId;
            c.ownerName = server.users[userId].name;
            if (!keepPermissions)
            {
                c.acl = parent.acl;
                c.aclItems = IXServer.copy(parent.aclItems);
            }
            server.sords[c.id] = c;
            if (server.docVersions.TryGetValue(source.id, out List<DocVersion> docs)) server.docVersions[c.id] = IXServer.copy(docs);
            if (server.attVersions.TryGetValue(source.id, out List<DocVersion> atts)) server.attVersions[c.id] = IXServer.copy(atts);
            foreach (Sord child in children)
                copyTree(child, c, null, keepPermissions);
        }

        /// <summary>The recruiting solution's function: files a candidate folder (mask "Recruiting Candidate") below the
        /// posting or requisition whose GUID the map key RECRUITING_POSTING_GUID names, with the given index fields.</summary>
        private string createCandidate(JObject args)
        {
            JObject meta = (JObject)args["sordMetadata"];
            Dictionary<string, string> objKeys = meta["objKeys"].ToObject<Dictionary<string, string>>();
            string postingGuid = (string)meta["mapKeys"]?["RECRUITING_POSTING_GUID"];
            Sord posting;
            lock (server.sync)
                posting = server.getSord(postingGuid);
            Sord sord = createSord(posting.id.ToString(), "Recruiting Candidate", EditInfoC.mbSord).sord;
            objKeys.TryGetValue("RECRUITING_CANDIDATE_LASTNAME", out string last);
            objKeys.TryGetValue("RECRUITING_CANDIDATE_FIRSTNAME", out string first);
            sord.name = string.Join(", ", new[] { last, first }.Where(x => !string.IsNullOrEmpty(x)));
            foreach (ObjKey key in sord.objKeys ?? new ObjKey[0])
                if (objKeys.TryGetValue(key.name, out string value))
                    key.data = new[] { value };
            int id = checkinSord(sord, SordC.mbAll, LockC.NO);
            return JsonConvert.SerializeObject(new { code = "success", data = new { objId = id.ToString() } });
        }
    }
}
