# Stand-in for the ASR service that Transcriber posts to: ffmpeg makes 16 kHz mono WAV of the
# form part "file", Debian's pocketsphinx recognises it, and a Transcript comes back as JSON.
import email, json, os, re, subprocess, sys, tempfile
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers["Content-Length"]))
        form = email.message_from_bytes(b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n" + body)
        part = next((p for p in form.get_payload() if p.get_param("name", header="Content-Disposition") == "file"), None)
        data = part and part.get_payload(decode=True)
        if not data:
            return self.send_error(400)
        with tempfile.TemporaryDirectory() as folder:
            upload, wav = folder + "/upload", folder + "/audio.wav"
            open(upload, "wb").write(data)
            if subprocess.run(["ffmpeg", "-nostdin", "-loglevel", "error", "-i", upload, "-ar", "16000", "-ac", "1", wav]).returncode:
                return self.send_error(415)
            out = subprocess.run(["pocketsphinx_continuous", "-infile", wav, "-time", "yes", "-logfn", "/dev/null"], capture_output=True, text=True).stdout
            duration = os.path.getsize(wav) / 32000
        segments = []
        for line in out.splitlines():
            fields = line.split()
            try:
                t0, t1, confidence = map(float, fields[1:])
            except ValueError:
                segments.append({"text": line.strip(), "tokens": []})
                continue
            word = re.sub(r"\(\d+\)$", "", fields[0])
            if word[0] not in "<[":
                segments[-1]["tokens"].append({"text": word, "confidence": confidence, "t0": round(t0 * 1000), "t1": round(t1 * 1000)})
        segments = [dict(s, t0=s["tokens"][0]["t0"], t1=s["tokens"][-1]["t1"]) for s in segments if s["tokens"]]
        self.send_response(200)
        self.end_headers()
        self.wfile.write(json.dumps({"backend": "pocketsphinx", "duration": duration, "segments": segments, "text": " ".join(s["text"] for s in segments)}).encode())


HTTPServer(("127.0.0.1", int(sys.argv[1]) if sys.argv[1:] else 5000), Handler).serve_forever()
