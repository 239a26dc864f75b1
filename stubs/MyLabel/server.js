// Stand-in for MyLabel's labelling server: serves a page listing the requested images of the
// dataset folder (GET /?images=a.jpg,b.jpg), each with a text box for its label; saving posts the
// labels to /labels, which merges them into labels.json in the dataset folder.
// Usage: node server.js <datasetFolder> <port>
const fs = require('fs');
const http = require('http');
const path = require('path');

const datasetFolder = path.resolve(process.argv[2] || '.');
const port = Number(process.argv[3] || 0);
const labelsFile = path.join(datasetFolder, 'labels.json');

function readLabels() {
  return fs.existsSync(labelsFile) ? JSON.parse(fs.readFileSync(labelsFile, 'utf8')) : {};
}

function escapeHtml(text) {
  return String(text).replace(/[&<>"']/g, (c) => '&#' + c.charCodeAt(0) + ';');
}

function page(images) {
  const labels = readLabels();
  const rows = images.map((name) =>
    '<div class="image"><img src="/images/' + encodeURIComponent(name) + '" height="80">' +
    '<label>' + escapeHtml(name) + ' <input data-name="' + escapeHtml(name) + '" value="' +
    escapeHtml(labels[name] || '') + '"></label></div>').join('\n');
  return '<!DOCTYPE html><html><head><meta charset="utf-8"><title>MyLabel</title></head><body>\n' +
    '<h1>MyLabel</h1>\n' + rows + '\n<button id="save">Save</button> <span id="status"></span>\n' +
    '<script>document.getElementById("save").onclick = async () => {\n' +
    '  const labels = {};\n' +
    '  document.querySelectorAll("input[data-name]").forEach((i) => { labels[i.dataset.name] = i.value; });\n' +
    '  const res = await fetch("/labels", { method: "POST", body: JSON.stringify(labels) });\n' +
    '  document.getElementById("status").textContent = res.ok ? "Saved" : await res.text();\n' +
    '};</script></body></html>';
}

http.createServer((req, res) => {
  const url = new URL(req.url, 'http://127.0.0.1');
  const chunks = [];
  req.on('data', (chunk) => chunks.push(chunk));
  req.on('end', () => {
    if (req.method === 'GET' && url.pathname === '/') {
      const images = (url.searchParams.get('images') || '').split(',').filter((x) => x);
      res.writeHead(200, { 'Content-Type': 'text/html; charset=utf-8' });
      return res.end(page(images));
    }
    if (req.method === 'GET' && url.pathname.startsWith('/images/')) {
      const file = path.join(datasetFolder, path.basename(decodeURIComponent(url.pathname.slice(8))));
      if (!fs.existsSync(file)) {
        res.writeHead(404);
        return res.end('Image not found');
      }
      res.writeHead(200, { 'Content-Type': 'image/jpeg' });
      return res.end(fs.readFileSync(file));
    }
    if (req.method === 'POST' && url.pathname === '/labels') {
      let labels;
      try {
        labels = JSON.parse(Buffer.concat(chunks).toString('utf8'));
      } catch (err) {
        res.writeHead(400);
        return res.end('Invalid labels: ' + err.message);
      }
      const saved = Object.assign(readLabels(), labels);
      fs.writeFileSync(labelsFile, JSON.stringify(saved, null, 2));
      res.writeHead(200, { 'Content-Type': 'application/json' });
      return res.end(JSON.stringify(saved));
    }
    res.writeHead(404);
    res.end('Not found');
  });
}).listen(port, '127.0.0.1', function () {
  console.log('MyLabel listening on http://127.0.0.1:' + this.address().port + '/');
});
