#!/bin/bash
# A private Dovecot IMAP server on 127.0.0.1:1143 with one user, tester / secret, for the tests and
# for trying the program by hand.
#   scripts/imap-server.sh start   starts it (all its files under $IMAP_DIR, default /tmp/pstconv-dovecot)
#   scripts/imap-server.sh stop    stops it by the PID that start wrote
set -e
D=${IMAP_DIR:-/tmp/pstconv-dovecot}

case "$1" in
start)
    mkdir -p "$D/run" "$D/state"
    chmod 755 "$D"
    install -d -o mail -g mail "$D/mail"
    echo 'tester:{PLAIN}secret' > "$D/users"
    cat > "$D/dovecot.conf" <<CONF
base_dir = $D/run
state_dir = $D/state
instance_name = pstconv-dovecot
log_path = $D/dovecot.log
protocols = imap
listen = 127.0.0.1
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
mail_location = maildir:$D/mail/%u
first_valid_uid = 8
first_valid_gid = 8
namespace inbox {
  inbox = yes
  separator = /
}
passdb {
  driver = passwd-file
  args = scheme=PLAIN username_format=%u $D/users
}
userdb {
  driver = static
  args = uid=mail gid=mail home=$D/mail/%u
}
service imap-login {
  inet_listener imap {
    address = 127.0.0.1
    port = 1143
  }
  inet_listener imaps {
    port = 0
  }
}
CONF
    /usr/sbin/dovecot -F -c "$D/dovecot.conf" > "$D/stdout.log" 2>&1 &
    echo $! > "$D/dovecot.pid"
    for i in $(seq 1 50); do
        ss -ltn | grep -q '127.0.0.1:1143 ' && exit 0
        sleep 0.2
    done
    echo "Dovecot did not start; see $D/dovecot.log" >&2
    exit 1
    ;;
stop)
    PID=$(cat "$D/dovecot.pid")
    kill "$PID"
    for i in $(seq 1 50); do
        kill -0 "$PID" 2>/dev/null || break
        sleep 0.2
    done
    rm -f "$D/dovecot.pid"
    ;;
*)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
