// Stand-in for the version server: GET /groups (from groups.json beside this file),
// POST /files?name=<file name> (stores the bytes, answers {"file_path": ...}) and POST /versions
// (stores a version with a new id in versions.json and answers it). Serves on loopback only.
// Usage: node server.js [port] [dataFolder]
const fs = require('fs');
const http = require('http');
const path = require('path');

const port = Number(process.argv[2] || 8080);
const dataFolder = path.resolve(process.argv[3] || path.join(__dirname, 'data'));
const filesFolder = path.join(dataFolder, 'files');
const versionsFile = path.join(dataFolder, 'versions.json');
fs.mkdirSync(filesFolder, { recursive: true });

function readVersions() {
  return fs.existsSync(versionsFile) ? JSON.parse(fs.readFileSync(versionsFile, 'utf8')) : [];
}

function refuseVersion(version) {
  if (!version.name || !String(version.name).trim()) return 'Version name is required';
  if (!version.version) return 'Version number is required';
  if (!version.file_path || !fs.existsSync(path.join(filesFolder, path.basename(version.file_path)))) {
    return 'file_path is not a stored file: ' + version.file_path;
  }
  return null;
}

http.createServer((req, res) => {
  const url = new URL(req.url, 'http://127.0.0.1');
  const chunks = [];
  req.on('data', (chunk) => chunks.push(chunk));
  req.on('end', () => {
    const body = Buffer.concat(chunks);
    const send = (status, value) => {
      const json = typeof value !== 'string';
      res.writeHead(status, { 'Content-Type': json ? 'application/json' : 'text/plain; charset=utf-8' });
      res.end(json ? JSON.stringify(value) : value);
    };

    if (req.method === 'GET' && url.pathname === '/groups') {
      return send(200, JSON.parse(fs.readFileSync(path.join(__dirname, 'groups.json'), 'utf8')));
    }
    if (req.method === 'POST' && url.pathname === '/files') {
      const name = path.basename(url.searchParams.get('name') || '');
      if (!name) return send(400, 'File name is required');
      const stored = Date.now() + '_' + name;
      fs.writeFileSync(path.join(filesFolder, stored), body);
      return send(200, { file_path: 'files/' + stored });
    }
    if (req.method === 'POST' && url.pathname === '/versions') {
      let version;
      try {
        version = JSON.parse(body.toString('utf8'));
      } catch (err) {
        return send(400, 'Invalid JSON: ' + err.message);
      }
      const reason = refuseVersion(version);
      if (reason) return send(400, reason);
      const versions = readVersions();
      version.id = versions.reduce((max, v) => Math.max(max, v.id), 0) + 1;
      versions.push(version);
      fs.writeFileSync(versionsFile, JSON.stringify(versions, null, 2));
      return send(200, version);
    }
    send(404, 'Not found');
  });
}).listen(port, '127.0.0.1', function () {
  console.log('Version server listening on http://127.0.0.1:' + this.address().port + '/');
});
