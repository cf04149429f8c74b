#!/usr/bin/env python3
# Stand-in for the local sync agent that the add-in talks to (Python 3 standard library only).
#   agent.py serve            listens on 127.0.0.1 at conf.xml's proxyPort; the add-in's requests
#                             arrive there in proxy form (GET http://localhost.:PORT/admingui/...)
#   agent.py set KEY VALUE    changes the running agent's state and queues the matching event
#   agent.py show             prints the running agent's state
# conf.xml is read from $AGENT_APP_PATH, else from this folder. The agent's working dir and cloud
# folder live under $AGENT_DATA, else data/ beside this file.
import json
import os
import shutil
import sys
import threading
import urllib.parse
import urllib.request
import uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
HOME = os.environ.get("AGENT_APP_PATH") or HERE
DATA = os.path.abspath(os.environ.get("AGENT_DATA") or os.path.join(HERE, "data"))
EVENT_WAIT_SECONDS = 20


def conf_port():
    conf = ET.parse(os.path.join(HOME, "conf.xml")).getroot()
    return int(conf.find(".//obj[@id='outlookAddin']/att[@id='proxyPort']/val").text)


def att(name, value):
    return '<att id="%s"><val>%s</val></att>' % (name, escape(str(value)))


def obj(*atts, cls=None):
    return ("<obj class=\"%s\">" % cls if cls else "<obj>") + "".join(atts) + "</obj>"


def val(value):
    return "<val>%s</val>" % escape(str(value))


def params_of(body):
    """The method name and its params (att id -> text) of a user-defined method request."""
    root = ET.fromstring(body)
    name = root.find("./att[@id='name']/val").text
    params = {}
    for a in root.findall("./att[@id='param']/obj/att"):
        v = a.find("val")
        params[a.get("id")] = v.text if v is not None and v.text is not None else ""
    return name, params


class AgentError(Exception):
    """An error the agent answers with its message."""


class Agent:
    SETTINGS = ["useMode", "totallingMin", "askMe", "filesExpiry", "enabled", "emailLanguage"]
    EVENTS = {
        "serverType": "ServerTypeChanged", "serverName": "ServerTypeChanged",
        "language": "languageChanged", "cloudFolders": "SubscribedServicesChanged",
        "syncMode": "cloudSyncModeChanged", "portal": "PortalConnectionStateChanged",
        "invitationsAllowed": "invitationsAllowedModeChanged",
        "publicLinkAllowed": "invitationsAllowedModeChanged",
        "syncStatus": "SyncStatus", "folderStatus": "SyncFolderStatus",
    }

    def __init__(self):
        self.lock = threading.Condition()
        self.state = {
            "serverType": "portal", "serverName": "https://cloud.example.com", "language": "en",
            "cloudFolders": "OK", "syncMode": "enabled", "portal": "Connected",
            "invitationsAllowed": "true", "publicLinkAllowed": "true",
            "syncStatus": "Connected", "folderStatus": "Connected", "quota": str(1 << 30),
            "useMode": "always", "totallingMin": "5", "askMe": "false", "filesExpiry": "30",
            "enabled": "true", "emailLanguage": "en",
        }
        self.sessions = set()
        self.registered = {}
        self.queues = {}
        self.synced_folders = []
        self.shares = {}
        self.working_dir = os.path.join(DATA, "work")
        self.cloud_dir = os.path.join(DATA, "cloud")
        os.makedirs(self.working_dir, exist_ok=True)
        os.makedirs(self.cloud_dir, exist_ok=True)

    # --- answers -------------------------------------------------------------------------------
    def server_type(self):
        return obj(att("serverType", self.state["serverType"]), att("serverName", self.state["serverName"]))

    def services(self):
        return "<list>" + obj(att("serviceName", "Cloud folders"), att("serviceState", self.state["cloudFolders"])) + "</list>"

    def settings(self):
        return obj(*[att(k, self.state[k]) for k in self.SETTINGS], cls="OutlookAddinSettings")

    def invitation_modes(self):
        return obj(att("invitationsAllowed", self.state["invitationsAllowed"]),
                   att("invitationPublicLinkAllowed", self.state["publicLinkAllowed"]))

    def event_params(self, event_id):
        s = self.state
        return {
            "ServerTypeChanged": self.server_type, "languageChanged": lambda: val(s["language"]),
            "SubscribedServicesChanged": self.services, "cloudSyncModeChanged": lambda: val(s["syncMode"]),
            "PortalConnectionStateChanged": lambda: val(s["portal"]),
            "invitationsAllowedModeChanged": self.invitation_modes,
            "SyncStatus": lambda: val(s["syncStatus"]), "SyncFolderStatus": lambda: obj(att("status", s["folderStatus"])),
            "OutlookSettingsChanged": self.settings,
        }[event_id]()

    # --- events --------------------------------------------------------------------------------
    def queue_event(self, event_id):
        with self.lock:
            for consumer, events in self.registered.items():
                if event_id in events:
                    self.queues.setdefault(consumer, []).append('<obj>%s<att id="params">%s</att></obj>' % (
                        att("eventId", event_id), self.event_params(event_id)))
            self.lock.notify_all()

    def next_event(self, consumer):
        """Blocks until an event is queued; after a while answers an empty event."""
        with self.lock:
            self.lock.wait_for(lambda: self.queues.get(consumer), timeout=EVENT_WAIT_SECONDS)
            queue = self.queues.get(consumer)
            return queue.pop(0) if queue else obj(att("eventId", ""))

    def requeue_event(self, consumer, event):
        with self.lock:
            self.queues.setdefault(consumer, []).insert(0, event)
            self.lock.notify_all()

    # --- files ---------------------------------------------------------------------------------
    def synced_root(self, path):
        path = os.path.abspath(path)
        for folder in self.synced_folders:
            if path == folder or path.startswith(folder + os.sep):
                return folder
        return None

    def cloud_size(self):
        total = 0
        for root, _, files in os.walk(self.cloud_dir):
            total += sum(os.path.getsize(os.path.join(root, f)) for f in files)
        return total

    def file_status(self, path):
        """A file under a synced folder is copied to the cloud folder, unless the quota is used up."""
        root = self.synced_root(path)
        if root is None or not os.path.exists(path):
            return obj(att("FileOverlayIcon", "FileIconNone"))
        if os.path.isdir(path):
            return obj(att("FileOverlayIcon", "FileIconSynced"))
        target = os.path.join(self.cloud_dir, os.path.basename(root), os.path.relpath(path, root))
        if not os.path.exists(target):
            if self.cloud_size() + os.path.getsize(path) > int(self.state["quota"]):
                return obj(att("FileOverlayIcon", "FileIconSyncError"), att("errorID", "OutOfQuota"))
            os.makedirs(os.path.dirname(target), exist_ok=True)
            shutil.copyfile(path, target)
        return obj(att("FileOverlayIcon", "FileIconSynced"))

    def cloudsync(self, body):
        name, p = params_of(body)
        if name == "getCloudSyncStatus":
            return val(self.state["syncStatus"])
        if name == "getCloudSyncParams":
            return self.invitation_modes()
        if name == "getCloudSyncFolderStatus":
            synced = self.synced_root(p.get("folderPath", "")) is not None
            return obj(att("status", self.state["folderStatus"] if synced else "NotSynced"))
        if name == "getFileSynced":
            return self.file_status(p["path"])
        if name == "addSpecialFolderToCloudSync":
            folder = os.path.abspath(p["path"])
            if folder in self.synced_folders:
                return obj(att("rc", "1"), att("createFolderRC", "LocalFolderAlreadySynced"))
            self.synced_folders.append(folder)
            self.queue_event("SyncFolderStatus")
            return obj(att("rc", "0"), att("createFolderRC", "OK"))
        if name == "copyLink":
            if self.state["portal"] != "Connected":
                raise AgentError("Not connected to portal")
            share = uuid.uuid4().hex[:12]
            self.shares[share] = {"path": p["path"], "expiresOn": p["expiresOn"], "mode": p["mode"]}
            return obj(att("linkUrl", "%s/invitations?share=%s" % (self.state["serverName"], share)))
        raise KeyError(name)

    def set(self, key, value):
        if key == "sessions":
            self.sessions.clear()
            return
        if key not in self.state:
            raise KeyError(key)
        self.state[key] = value
        if key in self.SETTINGS:
            self.queue_event("OutlookSettingsChanged")
        elif key in self.EVENTS:
            self.queue_event(self.EVENTS[key])

    def show(self):
        return json.dumps({"state": self.state, "sessions": len(self.sessions), "syncedFolders": self.synced_folders,
                           "shares": self.shares, "registered": {k: sorted(v) for k, v in self.registered.items()},
                           "workingDir": self.working_dir, "cloudDir": self.cloud_dir}, indent=2)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    agent = None

    def log_message(self, fmt, *args):
        pass

    def answer(self, code, text, content_type="text/xml; charset=UTF-8"):
        data = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.send_header("X-BELTAZA-TOKEN", "token-" + uuid.uuid4().hex[:8])
        self.end_headers()
        self.wfile.write(data)
        self.wfile.flush()

    def do_GET(self):
        self.handle_request("GET")

    def do_POST(self):
        self.handle_request("POST")

    def do_PUT(self):
        self.handle_request("PUT")

    def handle_request(self, method):
        url = urllib.parse.urlsplit(self.path)
        query = urllib.parse.parse_qs(url.query)
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8")
        agent = self.agent
        path = url.path.rstrip("/")
        try:
            if path == "/cli/login":
                session = uuid.uuid4().hex
                with agent.lock:
                    agent.sessions.add(session)
                return self.answer(200, obj(att("session", session), att("port", conf_port()),
                                            att("serverType", agent.state["serverType"])))
            if path == "/control/set":
                with agent.lock:
                    agent.set(query["key"][0], query["value"][0])
                return self.answer(200, "ok\n", "text/plain")
            if path == "/control/show":
                with agent.lock:
                    return self.answer(200, agent.show() + "\n", "application/json")
            if query.get("_beltazaSessionId_", [""])[0] not in agent.sessions:
                return self.answer(401, obj(att("msg", "Not logged in")))
            if path == "/admingui/api/status/serverEvents":
                name, p = params_of(body)
                if name == "registerEvent":
                    with agent.lock:
                        agent.registered.setdefault(p["consumerId"], set()).add(p["eventId"])
                    return self.answer(200, obj(att("rc", "0")))
                event = agent.next_event(p["consumerId"])
                try:
                    return self.answer(200, event)
                except OSError:
                    agent.requeue_event(p["consumerId"], event)
                    raise
            with agent.lock:
                text = self.route(agent, method, path, body)
            return self.answer(200, text)
        except AgentError as e:
            return self.answer(500, obj(att("msg", str(e))))
        except (KeyError, ET.ParseError) as e:
            return self.answer(400, obj(att("msg", "Bad request: %s" % e)))

    @staticmethod
    def route(agent, method, path, body):
        s = agent.state
        if path == "/admingui/api/config/agent/outlookAddin":
            if method == "PUT":
                root = ET.fromstring(body)
                for key in Agent.SETTINGS:
                    s[key] = root.find("./att[@id='%s']/val" % key).text
                s["askMe"] = s["askMe"].lower()
                s["enabled"] = s["enabled"].lower()
                agent.queue_event("OutlookSettingsChanged")
                return obj(att("rc", "0"))
            return agent.settings()
        if method == "POST" and path == "/admingui/api/config/cloudsync":
            return agent.cloudsync(body)
        answers = {
            "/admingui/api/config/agent/serverType": agent.server_type,
            "/admingui/api/config/gui/language": lambda: val(s["language"]),
            "/admingui/api/status/services/sla/subscribedServices": agent.services,
            "/admingui/api/config/cloudsync/mode": lambda: val(s["syncMode"]),
            "/admingui/api/status/services/BELTAZAPortal/connectionState": lambda: val(s["portal"]),
            "/admingui/api/status/agent/env/workingDir": lambda: val(agent.working_dir),
        }
        return answers[path]()


def control(path):
    try:
        with urllib.request.urlopen("http://127.0.0.1:%d%s" % (conf_port(), path), data=b"", timeout=10) as answer:
            sys.stdout.write(answer.read().decode("utf-8"))
    except OSError as e:
        sys.exit("agent not reachable: %s" % e)


def main(argv):
    if argv[:1] == ["serve"]:
        Handler.agent = Agent()
        server = ThreadingHTTPServer(("127.0.0.1", conf_port()), Handler)
        server.daemon_threads = True
        print("agent listening on 127.0.0.1:%d, data in %s" % (server.server_port, DATA), flush=True)
        server.serve_forever()
    elif argv[:1] == ["set"] and len(argv) == 3:
        control("/control/set?" + urllib.parse.urlencode({"key": argv[1], "value": argv[2]}))
    elif argv == ["show"]:
        control("/control/show")
    else:
        sys.exit("usage: agent.py serve | set KEY VALUE | show")


if __name__ == "__main__":
    main(sys.argv[1:])
