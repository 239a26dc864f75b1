// Stand-in for MyLabel's plate aligner, which no package here can do: it copies the image into the
// dataset folder unchanged. Usage: node align.js <image> <datasetFolder>
const fs = require('fs');
const path = require('path');

const [image, datasetFolder] = process.argv.slice(2);
if (!image || !datasetFolder) {
  console.error('Usage: node align.js <image> <datasetFolder>');
  process.exit(2);
}

try {
  const data = fs.readFileSync(image);
  fs.mkdirSync(datasetFolder, { recursive: true });
  fs.writeFileSync(path.join(datasetFolder, path.basename(image)), data);
} catch (err) {
  console.error(err.message);
  process.exit(1);
}
