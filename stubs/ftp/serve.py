#!/usr/bin/python3
# Stand-in for the update server of FTP_Update: a real FTP server (Debian's python3-pyftpdlib)
# on 127.0.0.1:21 with the account FTP_Updeter_Form names and a small tree to mirror. The host
# name the form names is pointed at this machine by a line in /etc/hosts, added here if missing.
# Run as root: /usr/bin/python3 stubs/ftp/serve.py [--root DIR]   (Ctrl+C or a signal stops it)
import argparse
import os

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

HOST_NAME = "ftp.update-server.example"
HOSTS_LINE = "127.0.0.1 " + HOST_NAME
USER = "update@update-server.example"
PASSWORD = "<password>"

TREE = {
    "version.txt": "Update package\n",
    "DocumentsViews/Readme.txt": "Views updated from the FTP server\n",
}


def ensure_hosts_line():
    with open("/etc/hosts") as f:
        if any(HOST_NAME in line.split()[1:] for line in f if not line.startswith("#")):
            return
    with open("/etc/hosts", "a") as f:
        f.write(HOSTS_LINE + "\n")


def ensure_tree(root):
    for name, text in TREE.items():
        path = os.path.join(root, name)
        if not os.path.exists(path):
            os.makedirs(os.path.dirname(path), exist_ok=True)
            with open(path, "w") as f:
                f.write(text)


def main():
    parser = argparse.ArgumentParser(description="FTP update server for FTP_Update")
    parser.add_argument("--root", default="/srv/update-server", help="tree served to the account")
    args = parser.parse_args()
    ensure_hosts_line()
    ensure_tree(args.root)
    authorizer = DummyAuthorizer()
    authorizer.add_user(USER, PASSWORD, args.root, perm="elr")
    handler = FTPHandler
    handler.authorizer = authorizer
    # LIST shows server-local times, the clock the updater compares local files with.
    handler.use_gmt_times = False
    server = FTPServer(("127.0.0.1", 21), handler)
    server.serve_forever()


if __name__ == "__main__":
    main()
