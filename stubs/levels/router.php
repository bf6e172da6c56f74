<?php
// Stand-in for the level server's upload script: a POST to any path ending in upload.php stores the
// "file" upload part under xml/ by its file name; anything else is served as a file.
$path = parse_url($_SERVER['REQUEST_URI'], PHP_URL_PATH);
if ($_SERVER['REQUEST_METHOD'] === 'POST' && substr($path, -strlen('upload.php')) === 'upload.php') {
    $stored = isset($_FILES['file'])
        && move_uploaded_file($_FILES['file']['tmp_name'], $_SERVER['DOCUMENT_ROOT'] . '/xml/' . basename($_FILES['file']['name']));
    http_response_code($stored ? 200 : 400);
    echo $stored ? 'stored' : 'no file stored';
    return true;
}
return false;
