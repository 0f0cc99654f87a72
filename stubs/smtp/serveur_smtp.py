#!/usr/bin/python3
# Stand-in du serveur SMTP du programme (MailManager), pour cette machine seulement.
# Le travail est confié à aiosmtpd (paquet Debian python3-aiosmtpd) : écoute sur 127.0.0.1
# au port donné, offre STARTTLS avec un certificat auto-signé fait par openssl au démarrage,
# accepte l'identifiant que le client présente (aucun compte n'est vérifié ici),
# et écrit chaque message reçu dans le dossier donné (un fichier .eml par message).
# Usage : serveur_smtp.py PORT DOSSIER
import os
import signal
import ssl
import subprocess
import sys
import tempfile
import threading
import uuid

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult


class EcritureMessages:
    def __init__(self, dossier):
        self.dossier = dossier

    async def handle_DATA(self, server, session, envelope):
        nom = os.path.join(self.dossier, uuid.uuid4().hex)
        with open(nom + ".tmp", "wb") as fichier:
            fichier.write(envelope.original_content or envelope.content)
        os.replace(nom + ".tmp", nom + ".eml")
        return "250 Message accepted for delivery"


def main():
    port, dossier = int(sys.argv[1]), sys.argv[2]
    os.makedirs(dossier, exist_ok=True)
    certs = tempfile.mkdtemp()
    cle, cert = os.path.join(certs, "cle.pem"), os.path.join(certs, "cert.pem")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "1",
                    "-subj", "/CN=localhost", "-keyout", cle, "-out", cert],
                   check=True, stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)
    contexte = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
    contexte.load_cert_chain(cert, cle)
    # Le client TLS de Mono n'offre aucun algorithme de signature admis au niveau par défaut d'OpenSSL
    contexte.set_ciphers("DEFAULT:@SECLEVEL=0")
    serveur = Controller(EcritureMessages(dossier), hostname="127.0.0.1", port=port,
                         tls_context=contexte,
                         authenticator=lambda *_: AuthResult(success=True))
    serveur.start()
    print("pret", flush=True)
    fin = threading.Event()
    signal.signal(signal.SIGTERM, lambda *_: fin.set())
    signal.signal(signal.SIGINT, lambda *_: fin.set())
    fin.wait()
    serveur.stop()


if __name__ == "__main__":
    main()
